/*
 * Reveals one or more prize models one after another on a full-screen overlay. Show copies the
 * prefabs into a queue and reveals the first. Each Next click takes the next prefab: the previous
 * model slides and shrinks away, a fire sound plays, and after 0.4 seconds RevealPrize
 * instantiates the new model and sets the starburst colours, labels and buttons. When the queue is
 * empty, Next hides the overlay and leaves the level. OnShow and OnHide pair the button
 * subscriptions, and OnHide disposes every model spawned while shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using Malee.Hive.Linq;

public class PuzzlePrizeOverlay : BaseOverlay
{
  public IconButton nextButton;
  public IconButton shareButton;
  public Sprite shareSpriteAndroid;
  public Text typeLabel;
  public Text nameLabel;
  public BackStarburstEffect starburst;
  public ParticleSystem fire;
  public Transform prizeContainer;

  /// <summary>
  /// Catalogue searched by the GetPrize lookups. It is separate from the queue of prizes being
  /// shown.
  /// </summary>
  public PuzzlePrizeModel[] prizePrefabs;
  public SoundClip fireSound;
  public SoundClip revealSound;
  public SoundClip nextSound;

	[SerializeField]
	ModelWobble prizeWobble;


  /// <summary>
  /// Null until the first Show. Show fills it and OnNextClick drains it.
  /// </summary>
  Queue<PuzzlePrizeModel> prizePrefabQueue;
  /// <summary>
  /// The latest instantiated model, used by the slide-out in ShowPrize and by sharing.
  /// </summary>
  PuzzlePrizeModel current;

  /// <summary>
  /// Every instance created during this showing. Replaced models are only deactivated, so they stay
  /// here until OnHide disposes them.
  /// </summary>
  List<PuzzlePrizeModel> spawned;

  /// <summary>
  /// True from ShowPrize until the delayed RevealPrize runs. Next clicks in that 0.4 second window
  /// are ignored, so no second prize is dequeued before the first one exists.
  /// </summary>
  bool revealPending;

	public override void Initialize()
	{
		base.Initialize();

		spawned = new List<PuzzlePrizeModel>();

		shareButton.icon.sprite = shareSpriteAndroid;
		shareButton.icon.SetNativeSize();
		shareButton.icon.GetComponent<RectTransform>().anchoredPosition = new Vector2(-5, 3);
	}

	public void Show(PuzzlePrizeModel prizePrefab)
	{
		Show(new PuzzlePrizeModel[] { prizePrefab });
	}

  /// <summary>
  /// Needs at least one prefab, because Dequeue on an empty queue throws.
  /// </summary>
  public void Show(IEnumerable<PuzzlePrizeModel> prizePrefabs)
  {
    // The base Show runs before the queue is rebuilt and the first prize is revealed.
    Show();
    prizePrefabQueue = new Queue<PuzzlePrizeModel>(prizePrefabs);
    ShowPrize(prizePrefabQueue.Dequeue());
  }

  public PuzzlePrizeModel GetPrize(PrizeType type)
  {
    // Returns the first prefab in array order whose type matches.
    return prizePrefabs.FirstOrDefault(t => t.type == type);
  }

	public PuzzlePrizeModel GetPrize(PrizeType type, System.Func<PuzzlePrizeModel, bool> predicate)
	{
		return prizePrefabs.FirstOrDefault(t => t.type == type && predicate(t));
	}

  protected override void OnShow()
  {
    // Destroys a model left over from an earlier showing so the reveal starts empty.
    if (current)
    {
      Destroy(current.gameObject);
      current = null;
    }

    // Flattens ground, equator and sky ambient light to one grey.
    RenderSettings.ambientIntensity = 0.53f;
    Color ambientColor = new Color(0.7f, 0.7f, 0.7f, 1);
    RenderSettings.ambientGroundColor = ambientColor;
    ambientColor = ambientColor;
    RenderSettings.ambientEquatorColor = ambientColor;
    RenderSettings.ambientSkyColor = ambientColor;

		// Fades ambience and music to silence over 1.4 seconds.
		PuzzleEnvironmentManager.instance.environment.ambienceAudio.SetVolume(0, 1.4f, Ease.InQuint);
		PuzzleEnvironmentManager.instance.environment.musicAudio.SetVolume(0, 1.4f, Ease.InQuint);

    // Stays hidden until RevealPrize applies the prefab's shareable flag.
    shareButton.SetVisible(false);

    // These handlers are added here and removed in OnHide, so each showing holds one subscription
    // per button.
    nextButton.OnButtonClick += OnNextClick;
    shareButton.OnButtonClick += OnShareClick;

    typeLabel.text = string.Empty;
    nameLabel.text = string.Empty;
  }

  protected override void OnHide()
  {
    foreach(PuzzlePrizeModel model in spawned)
    {
      model.Dispose();
    }
    spawned.Clear();

    nextButton.OnButtonClick -= OnNextClick;
    shareButton.OnButtonClick -= OnShareClick;
  }

  void ShowPrize(PuzzlePrizeModel modelPrefab)
  {
    // The outgoing model moves left by one screen width and scales to zero over 0.5 s, then is
    // deactivated but not destroyed.
    if (current)
    {
      nextSound.Play();

      PuzzlePrizeModel prev = current;
      prev.scaler.enabled = false;

      prev.GetComponent<RectTransform>().DOAnchorPosX(-Device.RESOLUTION_WIDTH, 0.5f).SetEase(Ease.InCubic);
      prev.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InCubic).OnComplete(() =>
        {
          prev.gameObject.SetActive(false);
        });
    }

    revealPending = true;
    fireSound.Play();
    // The 0.4 s delay overlaps the 0.5 s exit tween, so the new model appears while the old one is
    // still leaving.
    DOVirtual.DelayedCall(0.4f, () => { RevealPrize(modelPrefab); });
  }

  void RevealPrize(PuzzlePrizeModel modelPrefab)
  {
    revealPending = false;
    revealSound.Play();

    // Artifact analytics are skipped inside the level editor.
    if (modelPrefab.type == PrizeType.Artifact && !ApplicationGlobals.isLevelEditor)
    {
      ApplicationManager.instance.analyticsManager.LogScreen("Artifact Collected - " + modelPrefab.gameObject.name);
      ApplicationManager.instance.analyticsManager.LogMapCompleted(LevelManager.currentLevel.chapter.index.ToString());
    }

    // ChapterReward prizes get the unlock-card header; all other types get the puzzle prize
    // header.
    ApplicationManager.instance.ui.header.SetHeader(modelPrefab.type == PrizeType.ChapterReward ? HeaderType.UnlockCardHeader : HeaderType.PuzzlePrizeHeader);

    starburst.gameObject.SetActive(true);
    starburst.backgroundImage1.DOColor(modelPrefab.primaryColor, 0.8f).SetEase(Ease.InOutCubic);
    starburst.backgroundImage2.DOColor(modelPrefab.secondaryColor, 0.8f).SetEase(Ease.InOutCubic);

    // Passing false to SetParent keeps the prefab's local layout instead of its world position.
    current = Instantiate(modelPrefab);
    current.transform.SetParent(prizeContainer, false);

    current.Play(prizeWobble, 1.5f, 0.22f);

    fire.Play();

    SetLabels(current);

    spawned.Add(current);

    nextButton.Enable();
    shareButton.Enable();
    shareButton.SetVisible(modelPrefab.shareable);
  }

  /// <summary>
  /// Name label priority: the model's own text, then the chapter title for map pieces, then "x3"
  /// for orbs; otherwise it is hidden. For a MapPiece the type label always uses the scrap-found
  /// string, even if the model supplies its own type text.
  /// </summary>
  void SetLabels(PuzzlePrizeModel prizeModel)
  {
    var nameLabelText = prizeModel.GetNameLabel();
    var typeLabelText = prizeModel.GetTypeLabel();

    if (!string.IsNullOrEmpty(nameLabelText))
    {
      nameLabel.text = nameLabelText;
      nameLabel.gameObject.SetActive(true);
    }
    else if (prizeModel.type == PrizeType.MapPiece)
    {
			Level level = LevelManager.currentLevel;
			if (level && level.HasMapPiece)
			{
				// The localization key is "chapter_title_0" with the chapter appended.
				nameLabel.text = Lingo.localization.Get("chapter_title_0" + level.mapPiece.chapter);
				nameLabel.gameObject.SetActive(true);
			}
			else
			{
				nameLabel.gameObject.SetActive(false);
			}
    }
		else if (prizeModel.type == PrizeType.Orb) 
		{
			nameLabel.text = "x3";
			nameLabel.gameObject.SetActive (true);
		} 
    else
    {
      nameLabel.gameObject.SetActive(false);
    }
    
    if (prizeModel.type == PrizeType.MapPiece)
    {
      Level level = LevelManager.currentLevel;
      if (level && level.HasMapPiece)
      {
        string typeText = Lingo.localization.Get("puzzle_prize_scrap_found");
        // {x} becomes the player's collected piece count and {y} the chapter's total. A negative
        // chapter index falls back to fixed values 1 and 2.
        if (level.chapter.index >= 0)
        {
          MapPiece mapPiece = level.mapPiece;
          typeText = typeText.Replace("{x}", User.Instance.GetChapterState(mapPiece.chapter).PieceCount.ToString());
          typeText = typeText.Replace("{y}", LocalData.GetChapter(mapPiece.chapter).PieceCount.ToString());
        }
        else
        {
          typeText = typeText.Replace("{x}", "1");
          typeText = typeText.Replace("{y}", "2");
        }

        typeLabel.text = "— " + typeText + " —";
        typeLabel.gameObject.SetActive(true);
      }
      else
      {
        typeLabel.gameObject.SetActive(false);
      }
    }
    else if (!string.IsNullOrEmpty(typeLabelText))
    {
      typeLabel.text = "— " + typeLabelText + " —";
      // Only this branch is uppercased; the map-piece text keeps its localized case.
      typeLabel.text = typeLabel.text.ToUpper();
      typeLabel.gameObject.SetActive(true);
    }
    else
    {
      typeLabel.gameObject.SetActive(false);
    }
  }

  public void QuitPrizeOverlay()
  {
    Hide();

    // Tutorial chapters record a game quit and load the main scene on chapter select. Other levels
    // quit through PuzzleManager.
    if (LevelManager.currentLevel.chapter.IsTutorial)
    {
      User.Instance.GameQuit();
      ApplicationGlobals.initialMainScreen = typeof(ChapterSelectScreen);
      ApplicationManager.instance.GotoScene(ApplicationGlobals.SceneType.Main);
    }
    else
    {
      PuzzleManager.instance.QuitLevel();
    }
  }

	#region Private Methods

  void OnNextClick()
  {
    if (revealPending)
    {
      return;
    }

    // The queue is null if Show was never called.
    if (prizePrefabQueue != null && prizePrefabQueue.Count > 0)
    {
      ShowPrize(prizePrefabQueue.Dequeue());
    }
    else
    {
      QuitPrizeOverlay();
    }
  }

  void OnShareClick()
  {
    // Reward cards share their card sprite and log its name. Other prizes share with no image and
    // log the instance name with Unity's "(Clone)" suffix removed.
    if (current.type == PrizeType.TreasureReward || current.type == PrizeType.ChapterReward)
    {
      Sprite cardImage = null;
      PuzzlePrizeTreasure treasureCard = current.GetComponent<PuzzlePrizeTreasure>();
      PuzzlePrizeRewardChapter rewardChapterCard = current.GetComponent<PuzzlePrizeRewardChapter>();

      if (treasureCard)
      {
        cardImage = treasureCard.cardImage.sprite;
      }
      else if (rewardChapterCard)
      {
        cardImage = rewardChapterCard.cardImage.sprite;
      }

      string shareScreenName = cardImage.name;

      ApplicationManager.instance.analyticsManager.LogScreen("Native Share - " + shareScreenName);

      // The starburst colours are read as they are now, which may still be partway through the 0.8
      // s colour tween.
      StartCoroutine(PuzzleManager.instance.nativeShare.ShareScreen(nameLabel.text, typeLabel.text, starburst.backgroundImage1.color, starburst.backgroundImage2.color, cardImage));
    }
    else
    {
      StartCoroutine(PuzzleManager.instance.nativeShare.ShareScreen(nameLabel.text, typeLabel.text, starburst.backgroundImage1.color, starburst.backgroundImage2.color, null));

      string shareScreenName = current.gameObject.name;
      shareScreenName = shareScreenName.Replace("(Clone)", string.Empty);

      ApplicationManager.instance.analyticsManager.LogScreen("Native Share - " + shareScreenName);
    }
  }

	#endregion
}
