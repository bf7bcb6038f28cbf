/*
 * One clickable level cell in a level grid. Initialize derives its status from saved progress: a
 * level with saved state is Completed. The first level, or one whose previous level has saved
 * state in the selected chapter, is Current, and any other level is Locked. CheckStatus then sets
 * the background, label colours, key and treasure icons to match, and runs again whenever status
 * is set. Clicks on cells that are not locked close dialogues, play a sound and pass the level to
 * OnItemClick.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelSelectItem : BaseComponent, IPointerClickHandler
{
    public enum LevelItemStaus
    {
        Current,
        Completed,
        Locked
    }

    /// <summary>
    /// While this is null, clicks do nothing, not even the click sound.
    /// </summary>
    public Action<Level> OnItemClick;
    [Space(10)]
    private LevelItemStaus _status;
    [Space(10)]
    public Image levelBackground;
    public Text levelLabel;
    public SoundClip clickAudio;
    [Space(10)]
    public Image keyLocked;
    public Image keyUnlocked;
    public Image treasureLocked;
    public Image treasureUnlocked;
    public Text extraCoinLabel;

    Level _level;
    LevelState _levelState;

    public Level level
    {
        get { return _level; }
    }

    public LevelItemStaus status
    {
        get { return _status; }
        set
        {
            // Setting status redraws but leaves _levelState alone, so the key and treasure icons
            // still follow saved data.
            _status = value;
            CheckStatus();
        }
    }

    public void Initialize(Level level, LevelState data)
    {
        _level = level;
        _levelState = data;

        if (_levelState != null)
        {
            _status = LevelItemStaus.Completed;
        }
        else
        {
            if (_level.index > 0)
            {
                ChapterState chapter = User.Instance.GetChapterState(User.Instance.chapterSelected);
                Level previousLevel = _level.previousLevel;
                LevelState previousState = chapter.GetLevelState(previousLevel);

                // Only the level right after a played one is Current. If index 2 has state and 3
                // does not, 3 is Current and 4 is Locked.
                _status = previousState ? LevelItemStaus.Current : LevelItemStaus.Locked;
            }
            else
            {
                _status = LevelItemStaus.Current;
            }
        }

        // index is zero-based, so index 0 shows "1".
        levelLabel.text = (_level.index + 1).ToString();

        CheckStatus();
    }

    public void Remove()
    {
        MainManager.instance.pool.Despawn(transform);
    }

    protected override void OnShow()
    {
    }

    protected override void OnHide()
    {

    }

    private void CheckStatus()
    {
        if (_status == LevelItemStaus.Current)
        {
            levelBackground.sprite = LibraryManager.GetSprite("current-puzzle-highlight");
            levelBackground.color = Color.white;
            levelLabel.color = MainGlobals.COLOR_UI_LEVEL_CURRENT_LABEL;
        }
        else if (_status == LevelItemStaus.Completed)
        {
            levelBackground.sprite = LibraryManager.GetSprite("level-played");
            levelBackground.color = MainGlobals.COLOR_UI_LEVEL_COMPLETE_BACKGROUND;
            levelLabel.color = MainGlobals.COLOR_UI_LEVEL_COMPLETE_LABEL;
        }
        else if (_status == LevelItemStaus.Locked)
        {
            levelBackground.sprite = LibraryManager.GetSprite("level-default");

            // Locked cells tint background and label with the same colour.
            Color c = new Color(175f / 255f, 145f / 255f, 112f / 255f);

            levelBackground.color = c;
            levelLabel.color = c;
        }
        
        if (_levelState != null)
        {            
            // The four icons are reset to opaque white only when saved state exists.
            treasureUnlocked.color = keyLocked.color = treasureLocked.color = keyUnlocked.color = Color.white;

            // A perfect run shows the unlocked key, and any other completion shows the locked one.
            keyLocked.gameObject.SetActive(!_levelState.isPerfect);
            keyUnlocked.gameObject.SetActive(_levelState.isPerfect);

            if(_level.hasTreasure)
            {
                // An uncollected treasure is shown only once the user owns the map, while a
                // collected one shows regardless.
                treasureLocked.gameObject.SetActive(!_levelState.treasure && User.Instance.hasTreasureMap);
                treasureUnlocked.gameObject.SetActive(_levelState.treasure);
            }
            else
            {
                treasureLocked.gameObject.SetActive(false);
                treasureUnlocked.gameObject.SetActive(false);
            }
        }
        else
        {
            // Unplayed levels never show keys; their locked treasure still needs the map.
            treasureLocked.gameObject.SetActive(_level.hasTreasure && User.Instance.hasTreasureMap);
            treasureUnlocked.gameObject.SetActive(false);
            keyLocked.gameObject.SetActive(false);
            keyUnlocked.gameObject.SetActive(false);
        }
    }

    public void StartExtraCoinRoutine()
    {
        // Fades in for 1 s, then WaitAndFade holds for 1 s and fades out for 1 s, 3 s in all.
        extraCoinLabel.DOFade(1f, 1f).OnComplete(ExtraCoinFadeOut);
    }

    void ExtraCoinFadeOut()
    {
        StartCoroutine(WaitAndFade());
    }

    IEnumerator WaitAndFade()
    {
        yield return new WaitForSeconds(1f);
        extraCoinLabel.DOFade(0f, 1f);
    }

    // Interfaces

    public void OnPointerClick(PointerEventData data)
    {
        // Locked cells ignore clicks completely.
        if (_status != LevelItemStaus.Locked)
        {
            if (OnItemClick != null)
            {
                DialogueManager.instance.EndDialogues(true);
                clickAudio.Play();
                OnItemClick(_level);
            }
        }
    }
}
