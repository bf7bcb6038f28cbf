/*
 * Builds and animates the level-select map for one chapter. On show it spawns pooled level items,
 * path lines and illustrations, sizes the scroll content, scrolls to the last played level and
 * slides the map in. After the slide, OnMapReady turns the change flags recorded on the last
 * played level's state into a chain of animations: coins, key, treasure, drawing the next line and
 * revealing illustrations. The chain runs through EventQueue, and each step calls Next when its
 * animation finishes. ClearChanges is called right after the flags are read, so those animations
 * play only on the showing that reads them. Hiding despawns everything and stops pending effects.
 */
using DG.Tweening;
using Malee.Hive;
using Malee.Hive.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Vectrosity;

public class LevelSelectScreen : BaseScreen
{
    /// <summary>
    /// Chooses how CreateLine draws a segment. Incomplete is dashed and brown, Complete is solid in
    /// the complete colour, and Next is solid in the next colour and also spawns the arrow.
    /// </summary>
    public enum LineType
    {
        Complete,
        Incomplete,
        Next
    }

    /// <summary>
    /// Runs animation steps one at a time in first-in, first-out order, passing itself to each
    /// step. A step must call Next when it finishes, or the chain stops there. The item, chapter
    /// and level state are fixed for the whole chain.
    /// </summary>
    private class EventQueue
    {
        public readonly LevelSelectItem item;
        public readonly Chapter chapter;
        public readonly LevelState levelState;

        private Queue<UnityAction<EventQueue>> queue = new Queue<UnityAction<EventQueue>>();

        public EventQueue(LevelSelectItem item, Chapter chapter, LevelState levelState)
        {
            this.item = item;
            this.chapter = chapter;
            this.levelState = levelState;
        }

        public void Add(UnityAction<EventQueue> action)
        {
            queue.Enqueue(action);
        }

        public void AddIf(bool condition, UnityAction<EventQueue> action)
        {
            if (condition)
            {
                Add(action);
            }
        }

        /// <summary>
        /// Starts only the next step. Calling it on an empty queue does nothing, which is how the
        /// chain ends.
        /// </summary>
        public void Next()
        {
            if (queue.Count > 0)
            {
                UnityAction<EventQueue> action = queue.Dequeue();
                action.Invoke(this);
            }
        }

        /// <summary>
        /// Drops only the steps that have not started. A step already running can still call Next
        /// later, but the queue is then empty, so nothing follows.
        /// </summary>
        public void Stop()
        {
            queue.Clear();
        }
    }

    public RectTransform scrollView;
    public RectTransform content;
    public RectTransform background;
    public RectTransform linesContainer;
    public RectTransform arrowsContainer;
    public RectTransform levelsContainer;
    public RectTransform illustrationContainer;
    public Texture dottedLineTexture;
    public Texture dashedLineTexture;
    public Text chapterTitle;

    public CoinTrail coinTrail;
    public LevelSelectKey key;
    public LevelSelectTreasure treasure;
    public Light keyLight;
    public CurrentLevelEffect currentLevelEffect;

    public SoundClip scribbleLine;
    public SoundClip scribbleLong;
    public SoundClip scribbleShort;
    public SoundClip keyFireTrail;
    public SoundClip moveSound;
    public SoundClip stingerPuzzleComplete;
    public SoundClip treasureSound;

    private ScrollRect scrollRect;
    private Image arrow;
    /// <summary>
    /// Dashed background segments, one between each pair of consecutive levels.
    /// </summary>
    private List<VectorLine> path;
    /// <summary>
    /// Segments drawn over the path. CreateMap and PlayNextLevelLine index this list by level index
    /// and treat lines[i] as the segment leaving level i.
    /// </summary>
    private List<VectorLine> lines;
    private List<LevelSelectItem> items;
    private List<MapIllustrationItem> illustrations;
    /// <summary>
    /// The chain for the current showing, or null when none is running. HideEffects stops it and
    /// drops it.
    /// </summary>
    private EventQueue eventQueue;

    // Interim - localized graphics for chapter 0 title:
    public Image Chapter0TitleGraphicES;
    public Image Chapter0TitleGraphicPT;
    public Image Chapter0TitleGraphicPT_BR;

    /// <summary>
    /// Called on show, on hide and when leaving by the back button. It stops the chain so no queued
    /// animation starts after the map is gone, then switches off every overlay effect.
    /// </summary>
    public void HideEffects()
    {
        if (eventQueue != null)
        {
            eventQueue.Stop();
            eventQueue = null;
        }

        coinTrail.gameObject.SetActive(false);
        key.gameObject.SetActive(false);
        treasure.gameObject.SetActive(false);
        keyLight.gameObject.SetActive(false);
        currentLevelEffect.Stop();
        currentLevelEffect.gameObject.SetActive(false);
        keyFireTrail.Stop();
    }

    /// <summary>
    /// The lists are created once here. Later showings only clear and refill them.
    /// </summary>
    protected override void OnInitialize()
    {
        base.OnInitialize();

        items = new List<LevelSelectItem>();
        path = new List<VectorLine>();
        lines = new List<VectorLine>();
        illustrations = new List<MapIllustrationItem>();
    }

    /// <summary>
    /// Everything is cleared and hidden before the map is rebuilt, so nothing from an earlier
    /// showing stays on screen.
    /// </summary>
    protected override void OnShow()
    {
        scrollRect = scrollView.GetComponent<ScrollRect>();
        path.Clear();
        items.Clear();
        lines.Clear();
        illustrations.Clear();
        HideEffects();

        // During the first-time flow there is no back button, the footer is hidden and vertical
        // scrolling is off, which keeps the player on this map. The back handler added in the
        // other branch is removed again in OnHide.
        if (User.Instance.ftue)
        {
            ApplicationManager.instance.ui.header.SetHeader(HeaderType.Keys | HeaderType.Coins);
            ApplicationManager.instance.ui.footer.SetVisible(false);
            scrollRect.vertical = false;
        }
        else
        {
            ApplicationManager.instance.ui.header.SetHeader(HeaderType.Back | HeaderType.Keys | HeaderType.Coins);
            ApplicationManager.instance.ui.header.OnBackButtonClick += OnBackClick;
            ApplicationManager.instance.ui.header.BackButtonIn(0.5f);
            ApplicationManager.instance.ui.footer.Enable();
            ApplicationManager.instance.ui.footer.SetVisible(true);
            ApplicationManager.instance.ui.footer.ShowButtons();
            ApplicationManager.instance.ui.footer.mapTabSelected.Hide();
            ApplicationManager.instance.ui.footer.mapsImage.color = ApplicationManager.instance.ui.footer.unselectedIconColor;
            scrollRect.vertical = true;
        }

        RenderSettings.fog = false;

        // Clear chapter0 title 
        Chapter0TitleGraphicES.Hide();
        Chapter0TitleGraphicPT.Hide();
        Chapter0TitleGraphicPT_BR.Hide();

        // The map is built for whichever chapter the user last selected.
        CreateMap(LocalData.GetChapter(User.Instance.chapterSelected));

        ApplicationManager.instance.analyticsManager.LogScreen("Puzzle Select - Map " + User.Instance.chapterSelected);

        if (!MainManager.instance.mainUI.uiMusic.IsPlaying)
        {
            MainManager.instance.mainUI.uiMusic.Play();
        }
    }

    protected override void OnHide()
    {
        RemoveItems();
        HideEffects();

        ApplicationManager.instance.ui.header.OnBackButtonClick -= OnBackClick;

        DialogueManager.instance.StopDialogues(true);
    }

    /// <summary>
    /// Order matters here. Items and lines must exist before the change flags are applied below,
    /// and before MoveToLevel reads item positions.
    /// </summary>
    private void CreateMap(Chapter chapter)
    {
        ChapterMap chapterMap = LocalData.GetChapterMap((int)chapter);
        ChapterState chapterState = User.Instance.GetChapterState(chapter);

        // As of now the path doesn't change throughout the game.
        // In this case, we recreate this everytime because it's just a bunch of lines.
        CreatePath(chapter);
        CreateItems(chapter);
        CreateIllustrations(chapterMap, chapterState);

        // Appends the index to a fixed prefix. Chapter 2 gives the key "chapter_title_02" and
        // chapter 12 gives "chapter_title_012".
        chapterTitle.text = Lingo.localization.Get("chapter_title_0" + chapter.index);

        // Custom "Prologue" titles for certain languages.
        // Using a graphic as opposed to text so we can use a handwritten font in all languages.
        if (chapter.index == 0)
        {
            if (Lingo.localization.GetCurrentLanguage() == LingoLanguage.Portuguese)
            {
                chapterTitle.text = string.Empty;
                Chapter0TitleGraphicPT.Show();
            }

            if (Lingo.localization.GetCurrentLanguage() == LingoLanguage.PortugueseBrazil)
            {
                chapterTitle.text = string.Empty;
                Chapter0TitleGraphicPT_BR.Show();
            }

            if (Lingo.localization.GetCurrentLanguage() == LingoLanguage.Spanish)
            {
                chapterTitle.text = string.Empty;
                Chapter0TitleGraphicES.Show();
            }
        }


        // Easiest way to set the size of the scrollview content. Only set the Y-Axis.
        float contentHeight = chapterMap.mapHeight + Mathf.Abs(levelsContainer.anchoredPosition.y);
        content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentHeight);

        // Visualize the events triggered by the last level completed
        LevelState levelState = chapterState.GetLevelState(chapterState.lastLevelPlayed);
        LevelState.Stat levelStateChanges = LevelState.Stat.None;

        if (levelState)
        {
            levelStateChanges = levelState.changes;
            levelState.ClearChanges();

            // Complete = Hide the new line until it is drawn
            if ((levelStateChanges & LevelState.Stat.Complete) != 0)
            {
                // Setting drawEnd to 0 hides the new segment so PlayNextLevelLine can grow it
                // later. The arrow is also hidden and made transparent, so it can fade in once the
                // line is done.
                if (levelState.index < lines.Count)
                {
                    lines[levelState.index].drawEnd = 0;
                    lines[levelState.index].Draw();
                    arrow.gameObject.SetActive(false);
                    arrow.color = new Color(1, 1, 1, 0);
                }

                if (levelState.index < items.Count - 1)
                {
                    // Keep the next puzzle locked until the line is drawn
                    items[levelState.index + 1].status = LevelSelectItem.LevelItemStaus.Locked;
                }
            }

            // This indexes items by the level index without a range check, so that index must
            // belong to a spawned item.
            LevelSelectItem levelItem = items[levelState.index];
            bool canShowKey = CanShowKey(chapter, levelState);

            // Key = Show the key as locked until it is awarded
            if ((levelStateChanges & LevelState.Stat.Key) != 0 && canShowKey)
            {
                levelItem.keyUnlocked.color = new Color(1, 1, 1, 0);
                levelItem.keyLocked.gameObject.SetActive(true);
            }

            // Treasure = Show the treasure as locked until it is awarded
            if ((levelStateChanges & LevelState.Stat.Treasure) != 0)
            {
                levelItem.treasureUnlocked.color = new Color(1, 1, 1, 0);
                levelItem.treasureLocked.gameObject.SetActive(true);
            }
        }

        MoveToLevel(chapterState.lastLevelPlayed);

        // OnMapReady runs only after the slide-in coroutine's one-second wait.
        StartCoroutine(ShowMovement(delegate ()
        {
            OnMapReady(chapter, levelState, levelStateChanges);
        }));
    }

    /// <summary>
    /// Gives count minus one dashed segments. A chapter with 0 or 1 levels gets none.
    /// </summary>
    private void CreatePath(Chapter chapter)
    {
        for (int i = 1; i < chapter.LevelCount; i++)
        {
            Vector2 position1 = chapter.GetLevel(i - 1).position;
            Vector2 position2 = chapter.GetLevel(i + 0).position;

            path.Add(CreateLine(position1, position2, LineType.Incomplete));
        }
    }

    /// <summary>
    /// A segment from level i-1 to i is added only when level i-1 has a state. It is Complete when
    /// level i also has a state, and Next otherwise. Example: states for levels 0 and 1 only give
    /// 0→1 Complete, 1→2 Next, and nothing after.
    /// </summary>
    private void CreateItems(Chapter chapter)
    {
        LevelState previousLevelState = null;

        for (int i = 0; i < chapter.LevelCount; i++)
        {
            Level level = chapter.GetLevel(i);
            LevelState levelState = User.Instance.GetLevelState(level);
            LevelSelectItem item = CreateItem(level, levelState);

            items.Add(item);

            if (i > 0)
            {
                Vector2 position1 = items[i - 1].rectTransform.anchoredPosition;
                Vector2 position2 = items[i + 0].rectTransform.anchoredPosition;

                if (previousLevelState)
                {
                    lines.Add(CreateLine(position1, position2, levelState ? LineType.Complete : LineType.Next));
                }
            }

            previousLevelState = levelState;
        }
    }

    /// <summary>
    /// Items come from the pool. The click handler added here is removed in RemoveItems before the
    /// item goes back.
    /// </summary>
    private LevelSelectItem CreateItem(Level level, LevelState state)
    {
        LevelSelectItem item = MainManager.instance.pool.Spawn("Level Select Item").GetComponent<LevelSelectItem>();
        item.name = "Level Select Item";
        item.transform.SetParent(levelsContainer, false);
        item.transform.localScale = new Vector3(1, 1, 1);
        item.rectTransform.anchoredPosition = level.position;
        item.OnItemClick += OnItemClick;
        item.Initialize(level, state);
        item.Show();

        return item;
    }

    /// <summary>
    /// In every case textureAnchor is 18, and it is used as the line width.
    /// </summary>
    private VectorLine CreateLine(Vector2 p1, Vector2 p2, LineType type)
    {
        Color32 color;
        VectorLine line;
        Texture texture;
        float textureScale;
        int textureAnchor;

        switch (type)
        {
            case LineType.Incomplete:
                color = new Color(175f / 255f, 145f / 255f, 112f / 255f);
                texture = dashedLineTexture;
                textureScale = 2f;
                textureAnchor = 18;
                break;

            case LineType.Next:
                color = MainGlobals.COLOR_UI_LINE_NEXT;
                texture = null;
                textureScale = 1f;
                textureAnchor = 18;
                break;

            case LineType.Complete:
            default:
                color = MainGlobals.COLOR_UI_LINE_COMPLETE;
                texture = null;
                textureScale = 1f;
                textureAnchor = 18;
                break;
        }

        line = VectorLine.SetLine(color, new Vector2[]
        {
            p1, p2
        });
        line.SetCanvas(MainManager.instance.mainUI.canvas);
        line.rectTransform.SetParent(linesContainer);
        line.rectTransform.localScale = Vector3.one;
        // Z is set to -1, and the rect is anchored to the container's top-left corner with zero
        // offset, so the points are placed from that corner.
        line.rectTransform.localPosition = new Vector3(line.rectTransform.localPosition.x, line.rectTransform.localPosition.y, -1);
        line.rectTransform.anchorMin = new Vector2(0, 1);
        line.rectTransform.anchorMax = new Vector2(0, 1);
        line.rectTransform.anchoredPosition = Vector2.zero;
        line.lineWidth = textureAnchor;
        line.texture = texture;
        line.textureScale = textureScale;
        line.Draw();

        if (type == LineType.Next)
        {
            // Only one arrow is kept, so a later Next segment would replace the reference.
            arrow = CreateLineArrow(p1, p2);
        }

        return line;
    }

    /// <summary>
    /// Turns the arrow so its local up axis follows the segment, then places it 136 units back from
    /// p2. Example: p1 (0,0) and p2 (0,-500) give dir (0,-1) and an arrow at (0,-364).
    /// </summary>
    private Image CreateLineArrow(Vector2 p1, Vector2 p2)
    {
        Vector2 dir = (p2 - p1).normalized;
        Image arrow = MainManager.instance.pool.Spawn("Line Arrow").GetComponent<Image>();
        arrow.name = "Arrow";
        arrow.color = Color.white;
        arrow.gameObject.SetActive(true);
        arrow.transform.SetParent(arrowsContainer, false);
        arrow.transform.localScale = Vector3.one;
        arrow.transform.localRotation = Quaternion.LookRotation(Vector3.forward, dir);
        arrow.rectTransform.anchoredPosition = p2 - dir * 136f;

        return arrow;
    }

    /// <summary>
    /// Each template illustration is copied into a pooled one, with its sprite, linked level and
    /// position. A negative linkedLevel is always shown. Otherwise the illustration stays hidden
    /// until that level has a state marked revealed.
    /// </summary>
    private void CreateIllustrations(ChapterMap map, ChapterState chapterState)
    {
        foreach (MapIllustrationItem source in map.illustrations)
        {
            MapIllustrationItem illustration = MainManager.instance.pool.Spawn("Map Illustration Item").GetComponent<MapIllustrationItem>();
            illustration.rectTransform.SetParent(illustrationContainer, false);
            illustration.rectTransform.localScale = Vector3.one;
            illustration.Initialize(source.image.sprite, source.linkedLevel);
            illustration.rectTransform.anchoredPosition = source.rectTransform.anchoredPosition;

            // Show/hide according to reveal state
            if (illustration.linkedLevel >= 0)
            {
                LevelState levelState = chapterState.GetLevelState(illustration.linkedLevel);

                if (!levelState || !levelState.revealed)
                {
                    illustration.gameObject.SetActive(false);
                }
            }

            illustrations.Add(illustration);
        }
    }

    /// <summary>
    /// Any index outside the items falls back to the first item, so at least one item must exist.
    /// </summary>
    private void MoveToLevel(int levelIndex)
    {
        if (levelIndex >= 0 && levelIndex < items.Count)
        {
            MoveToPosition(items[levelIndex].transform.position);
        }
        else
        {
            MoveToPosition(items[0].transform.position);
        }
    }

    /// <summary>
    /// Scrolls so the point sits half a viewport below the top of the view, clamped to the scroll
    /// range. Example: content 3000 and viewport 1000 give a range of 2000. A local y of -1500
    /// gives (1500-500)/2000 = 0.5, so the position is 0.5. A local y of -200 gives -0.15, so 1.15
    /// is clamped to 1, the top.
    /// </summary>
    private void MoveToPosition(Vector2 position)
    {
        Vector2 localPoint = content.InverseTransformPoint(position);
        float height = scrollRect.viewport.rect.height;
        float viewMin = 0f;
        float viewMax = content.rect.height - height;
        float viewOffset = (height / 2f);
        float value = InverseLerpUnclamped(viewMin, viewMax, Mathf.Abs(localPoint.y) - viewOffset);

        scrollRect.verticalNormalizedPosition = Mathf.Clamp01(1f - value);
    }

    /// <summary>
    /// A zero range returns 0, which avoids dividing by zero. MoveToPosition then scrolls to the
    /// top.
    /// </summary>
    private static float InverseLerpUnclamped(float a, float b, float value)
    {
        if (a != b)
        {
            return (value - a) / (b - a);
        }

        return 0;
    }

    /// <summary>
    /// Marks the level revealed and saves the user even when no illustration is linked to it.
    /// Linked illustrations fade in one after another with a 0.25 s stagger. From PlayReveal they
    /// start at 2, 2.25, 2.5 s and so on, and the scribble sound plays only if at least one was
    /// found.
    /// </summary>
    private void RevealLevelIllustrations(LevelState levelState, float delay)
    {
        bool revealed = false;

        levelState.stats |= LevelState.Stat.Revealed;

        foreach (MapIllustrationItem illustration in illustrations)
        {
            if (illustration.linkedLevel == levelState.index)
            {
                revealed = true;
                illustration.gameObject.SetActive(true);
                illustration.image.color = new Color(1f, 1f, 1f, 0f);
                illustration.image.DOColor(Color.white, 1f).SetDelay(delay);

                delay += 0.25f;
            }
        }

        if (revealed)
        {
            scribbleLong.Play();
        }

        User.Save();
    }

    /// <summary>
    /// The key is hidden only for the first level of chapter 0. Every other level in every chapter
    /// can show it.
    /// </summary>
    private bool CanShowKey(Chapter chapter, LevelState levelState)
    {
        return chapter.index == 0 ? (levelState.index != 0) : true;
    }

    /// <summary>
    /// Unsubscribes and returns items, the arrow and illustrations to the pool, destroys both line
    /// lists, then clears every list so the next showing starts empty.
    /// </summary>
    private void RemoveItems()
    {
        foreach (LevelSelectItem item in items)
        {
            item.OnItemClick -= OnItemClick;
            item.Remove();
        }

        if (arrow)
        {
            MainManager.instance.pool.Despawn(arrow.transform);
            arrow = null;
        }

        VectorLine.Destroy(path);
        VectorLine.Destroy(lines);

        foreach (MapIllustrationItem illustration in illustrations)
        {
            illustration.Remove();
        }

        path.Clear();
        items.Clear();
        lines.Clear();
        illustrations.Clear();
    }

    /// <summary>
    /// Scrolling is turned off so the ScrollRect does not fight the tween. Scrolling comes back,
    /// and onComplete runs, one second later, after the 0.75 s tween.
    /// </summary>
    private IEnumerator ShowMovement(UnityAction onComplete)
    {
        Vector3 targetPos;

        scrollRect.enabled = false;
        targetPos = content.localPosition;

        Vector3 reposition = targetPos;
        // The current y cancels out, so the start y is always -Device.height. Example: content at
        // y 400 with a height of 1920 gives 400 - (400 + 1920) = -1920.
        reposition.y = targetPos.y - (content.localPosition.y + Device.height);
        content.localPosition = reposition;

        content.DOLocalMove(targetPos, 0.75f).SetEase(Ease.OutExpo);

        if (moveSound != null)
        {
            moveSound.Play();
        }

        yield return new WaitForSeconds(1f);

        scrollRect.enabled = true;
        onComplete();
    }

    /// <summary>
    /// Uses the same formula as ShowMovement, so the content slides toward y -Device.height over 1
    /// s. The overlay fades in over 0.5 s, and after 0.5 s the chapter select screen is shown and
    /// the overlay fades out.
    /// </summary>
    private IEnumerator HideMovement()
    {
        ApplicationManager.instance.ui.header.BackButtonOut(0.5f);

        scrollRect.enabled = false;

        Vector3 targetPos = content.localPosition;
        targetPos.y = targetPos.y - (content.localPosition.y + Device.height);

        content.DOLocalMove(targetPos, 1f).SetEase(Ease.OutQuad);

        if (moveSound != null)
        {
            moveSound.Play();
        }

        HideEffects();

        _screenManager.GetScreen<PuzzleOverlay>().Show();
        _screenManager.GetScreen<PuzzleOverlay>().FadeIn(0.5f, 0f, 1f);

        yield return new WaitForSeconds(0.5f);

        scrollRect.enabled = true;
        _screenManager.Show<ChapterSelectScreen>();
        _screenManager.GetScreen<PuzzleOverlay>().FadeOut(0.5f, 0f);
    }

    #region Event Queue

    /// <summary>
    /// Steps are queued in a fixed order: coins, key, treasure, line, reveal. Only the flagged ones
    /// are added. The line step also needs a segment at this index. The reveal step runs for any
    /// level not yet revealed, even with no other flag.
    /// </summary>
    private void OnMapReady(Chapter chapter, LevelState levelState, LevelState.Stat changes)
    {
        if (levelState && changes != 0)
        {
            bool shouldPlayCoins = (changes & LevelState.Stat.Complete) != 0;
            bool shouldPlayKeys = (changes & LevelState.Stat.Key) != 0 && CanShowKey(chapter, levelState);
            bool shouldPlayTreasure = (changes & LevelState.Stat.Treasure) != 0;

            eventQueue = new EventQueue(items[levelState.index], chapter, levelState);
            eventQueue.AddIf(shouldPlayCoins, PlayCoins);
            eventQueue.AddIf(shouldPlayKeys, PlayKeys);
            eventQueue.AddIf(shouldPlayTreasure, PlayTreasure);
            eventQueue.AddIf(shouldPlayCoins && levelState.index < lines.Count, PlayNextLevelLine);
            eventQueue.AddIf(!levelState.revealed, PlayReveal);
            eventQueue.Next();
        }
        else
        {
            // With no pending changes, the marker goes on the first item whose status is Current.
            // If there is none, it passes null and no effect plays.
            PlayCurrentLevelEffect(items.FirstOrDefault(item => item.status == LevelSelectItem.LevelItemStaus.Current));
            DialogueManager.instance.PlayDialogues("Chapter " + chapter.index, "Map");
        }
    }

    /// <summary>
    /// A SuperGem exit gives a longer, denser and larger trail: 2.5 s, rate 80, size 1.5, against
    /// 0.9 s, 30 and 1. The lifetime is 1.2 s either way.
    /// </summary>
    private void PlayCoins(EventQueue events)
    {
        Level level = events.levelState.level;
        stingerPuzzleComplete.Play();

        bool supergem = level.exitReward == Level.ExitReward.SuperGem;
        var settings = new CoinTrail.CoinTrailSettings();
        settings.duration = supergem ? 2.5f : 0.9f;
        settings.lifetime = supergem ? 1.2f : 1.2f;
        settings.maxEmissionRate = supergem ? 80 : 30;
        settings.sizeMultiplier = supergem ? 1.5f : 1f;

        PlayCoins(settings, level.coins, events.item.transform, events);
    }

    /// <summary>
    /// The coin costume adds a rounded 25%, so 20 coins become 25. The header total rises only when
    /// the trail arrives, spread over the trail duration. The queue advances only when events is
    /// given.
    /// </summary>
    private void PlayCoins(CoinTrail.CoinTrailSettings settings, int coins, Transform from, EventQueue events = null)
    {
        coinTrail.gameObject.SetActive(true);
        coinTrail.transform.localPosition = transform.InverseTransformPoint(from.position);

        Transform target = ApplicationManager.instance.ui.header.coins.FindChild("Coins Icon");

        if (CostumesManager.IsCostumeMoreCoins())
        {
            coins += Mathf.RoundToInt(coins * 0.25f);

            if (events != null)
            {
                events.item.StartExtraCoinRoutine();
            }
        }

        coinTrail.Play(settings, target, delegate ()
        {
            ApplicationManager.instance.ui.header.IncrementCoins(coins, settings.duration);

            if (events != null)
            {
                events.Next();
            }
        });
    }

    /// <summary>
    /// The key flies to the header key icon. On arrival the item's locked key fades into the
    /// unlocked one, the label shows the user's key count and flashes once with the yoyo loop, and
    /// the queue advances.
    /// </summary>
    private void PlayKeys(EventQueue events)
    {
        Transform target = ApplicationManager.instance.ui.header.keys.FindChild("Keys Icon");
        keyLight.gameObject.SetActive(true);
        keyLight.intensity = 1f;
        keyFireTrail.Play();
        key.gameObject.SetActive(true);
        key.transform.localPosition = transform.InverseTransformPoint(events.item.transform.position);
        key.transform.localRotation = Quaternion.identity;
        key.Play(target, keyLight, () =>
        {
            events.item.keyUnlocked.DOColor(Color.white, 0.6f).SetEase(Ease.OutCubic);
            events.item.keyLocked.DOColor(new Color(1f, 1f, 1f, 0f), 0.6f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                events.item.keyLocked.gameObject.SetActive(false);
            });
            ApplicationManager.instance.ui.header.keysLabel.text = User.Instance.keys.ToString();
            ApplicationManager.instance.ui.header.keysLabel.DOColor(Color.white, 0.3f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutCubic);
            keyLight.gameObject.SetActive(false);
            events.Next();
        });
    }

    /// <summary>
    /// The treasure animation and a separate 100-coin trail run at the same time. That trail gets
    /// no events, so only the treasure callback advances the queue.
    /// </summary>
    private void PlayTreasure(EventQueue events)
    {
        Transform from = events.item.treasureUnlocked.transform;
        keyLight.gameObject.SetActive(true);
        keyLight.intensity = 1f;
        treasure.gameObject.SetActive(true);
        treasure.transform.localPosition = transform.InverseTransformPoint(events.item.transform.position);
        treasure.transform.localRotation = Quaternion.identity;
        treasure.Play(from, () =>
        {
            keyLight.gameObject.SetActive(false);
            events.item.treasureUnlocked.DOColor(Color.white, 0.6f).SetEase(Ease.OutCubic);
            events.item.treasureLocked.DOColor(new Color(1f, 1f, 1f, 0f), 0.6f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                events.item.treasureLocked.gameObject.SetActive(false);
            });
            events.Next();
        });

        var settings = new CoinTrail.CoinTrailSettings();
        settings.duration = 0.8f;
        settings.lifetime = 1f;
        settings.maxEmissionRate = 20;
        settings.origin = treasure.transform;

        PlayCoins(settings, 100, treasure.transform);
        
        if (treasureSound != null)
        {
            treasureSound.Play(80f, 0.4f);
        }
    }

    /// <summary>
    /// Grows the segment hidden in CreateMap. It tweens a copy of the end point from the start
    /// point to the real end over 0.6 s, after 0.2 s, and writes it into the last point on each
    /// update. drawEnd = 1 makes the whole segment drawable again.
    /// </summary>
    private void PlayNextLevelLine(EventQueue events)
    {
        int index = events.levelState.index;
        VectorLine line = lines[index];

        line.endPointsUpdate = 1;
        line.drawEnd = 1;

        List<Vector2> points = line.points2;
        int count = points.Count;
        int last = count - 1;
        Vector2 p1 = points[0];
        Vector2 p2 = points[last];
        Vector2 target = p2;

        scribbleLine.Play();

        DOTween.To(() => p1, t => p2 = t, target, 0.6f).SetEase(Ease.Linear).SetDelay(0.2f)
            .OnUpdate(delegate ()
            {
                points[last] = p2;
                line.Draw();
            })
            .OnComplete(delegate ()
            {
                // Only now does the next level, held Locked in CreateMap, become Current and get
                // the marker. The arrow then fades in.
                if (index < items.Count - 1)
                {
                    LevelSelectItem nextItem = items[index + 1];

                    nextItem.status = LevelSelectItem.LevelItemStaus.Current;
                    PlayCurrentLevelEffect(nextItem);
                }

                if (arrow)
                {
                    arrow.gameObject.SetActive(true);
                    arrow.DOColor(Color.white, 0.4f).SetEase(Ease.InOutCirc);
                }

                events.Next();
            });
    }

    /// <summary>
    /// A null item is skipped, so callers can pass the result of a search that found nothing.
    /// </summary>
    private void PlayCurrentLevelEffect(LevelSelectItem item)
    {
        if (item)
        {
            currentLevelEffect.gameObject.SetActive(true);
            currentLevelEffect.GetComponent<RectTransform>().anchoredPosition = item.rectTransform.anchoredPosition;
            currentLevelEffect.Play();
        }
    }

    /// <summary>
    /// The fades start after 2 s, but Next is called at once, so later steps do not wait for them.
    /// </summary>
    private void PlayReveal(EventQueue events)
    {
        RevealLevelIllustrations(events.levelState, 2f);

        // If the player is in the FTUE, we want the player to go straight to the next level.
        // Otherwise we continue to display any dialogue for this level.
        if (User.Instance.ftue)
        {
            StartCoroutine(GoToNextLevel());
        }
        else
        {
            DialogueManager.instance.PlayDialogues("Chapter " + events.chapter.index, "Map_Level_" + events.levelState.index);
        }

        events.Next();
    }

    /// <summary>
    /// After half a second it always opens chapter 0's level at index 1 and completes the
    /// first-time flow.
    /// </summary>
    private IEnumerator GoToNextLevel()
    {
        yield return new WaitForSeconds(0.5f);

        LevelManager.SetCurrentLevel(LocalData.Chapters[0].GetLevel(1));

        ApplicationManager.instance.GotoScene(ApplicationGlobals.SceneType.Puzzle);
        ApplicationManager.instance.ui.header.SetHeader(HeaderType.None);
        ApplicationManager.instance.ui.footer.SetVisible(false);
        User.Instance.CompleteFTUE();

        if (MainManager.instance.mainUI.uiMusic.IsPlaying)
        {
            MainManager.instance.mainUI.uiMusic.Stop();
        }
    }

    #endregion

    #region Event Handlers

    public void OnBackClick()
    {
        StartCoroutine(HideMovement());
    }

    /// <summary>
    /// Clicks are ignored while dialogue blocks input and during the first-time flow.
    /// </summary>
    private void OnItemClick(Level level)
    {
        if (!DialogueManager.instance.blockInput && !User.Instance.ftue)
        {
            LevelManager.SetCurrentLevel(level);

            ApplicationManager.instance.GotoScene(ApplicationGlobals.SceneType.Puzzle);
            ApplicationManager.instance.ui.header.SetHeader(HeaderType.None);
            ApplicationManager.instance.ui.footer.SetVisible(false);

            if (MainManager.instance.mainUI.uiMusic.IsPlaying)
            {
                MainManager.instance.mainUI.uiMusic.Stop();
            }
        }
    }

    #endregion
}
