/*
 * A pooled store entry fills its labels, its image and one of three buy buttons from a
 * StoreUpgradeData, and sends each button click to that data's purchase callback. Initialize must
 * run first: it stores _data, which Refresh, BadClickEffect and OnButtonClick read, and it
 * subscribes OnButtonClick on the button that fits the layout. Remove undoes that wiring, clears
 * the callback and returns the transform to one of two pools. For gold and orb items,
 * SetButtonIcon compares the player's balance with the parsed price and switches the icon button
 * between a disabled look and its normal colours. ButtonColorDisable saves the original border
 * colours so that ButtonColorEnable can restore them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using DG.Tweening;

using System.Collections;


// -------------------------------------------------------------------------------
// SUMMARY
// This class is related to Instantiate-able UI element 
// in the StoreUpgrade Prefab Item
// -------------------------------------------------------------------------------

public class StoreUpgradeItem : BaseComponent, IPointerClickHandler 
{
    
    // -------------------------------------------------------------------------------
    // Item design data
    public bool isVerticalItem;
    public Text titleLabel;
    public Text descriptionLabel;
    public Text notificationLabel;
    public Image notificationSash;
    public Image itemImage;
    /// <summary>
    /// Initialize indexes this array with _data.imgNum, so it needs an entry for every imgNum a
    /// data object can carry.
    /// </summary>
    public Sprite[] itemImages;

    // Price label and buttons based on the item design
    public Text verticalPriceLabel;
    public Image verticalOrbIcon;
    /// <summary>
    /// A vertical item uses only buyButtonVertical. A horizontal item uses buyButton for Price
    /// items and buyIconButton for every other type.
    /// </summary>
    public CommonButton buyButtonVertical;
    public LabelButton buyButton;
    public IconLabelButton buyIconButton;

    // Sounds for different types of buttons (the shop uses specific orb purchase buttons)
    public SoundClip altClickSound;
    /// <summary>
    /// Gold items click with altClickSound and orb items with defaultClickSound. ButtonColorDisable
    /// sets the click sound to null while the price can't be paid, and errorSound is played by
    /// BadClickEffect.
    /// </summary>
    public SoundClip defaultClickSound;
    public SoundClip errorSound;

    // -------------------------------------------------------------------------------

    // This instance of a data class holds the information
    // to identify and customize the Store UI
    private StoreUpgradeData _data;

    /// <summary>
    /// This is the item's position in the list and sets how long its spawn animation is staggered.
    /// It comes from the Initialize argument, or from data.index when that argument is -1.
    /// </summary>
    private int _index; 
    
    // Animation for the SpawnMovement
    // This will determine how the movement should look like for a newly spawned element
    // based on array position
    private float _spawnYOffset = -100f;
    /// <summary>
    /// With index 3 the start is offset by -100 + (-10 * 3) = -130 on y, and the move waits 0.1 * 3
    /// = 0.3 s before running for 0.3 s.
    /// </summary>
    private float _spawnYOffsetAdd = -10f;
    private float _spawnMoveTime = 0.3f;
    private float _delaySpawnTime = 0.1f;

    /// <summary>
    /// These hold the icon button's border colours from before it was greyed out. Color fields
    /// start at (0,0,0,0), which equals nullColor, and ButtonColorEnable uses that to tell that
    /// nothing was saved yet.
    /// </summary>
    private Color buyButtonBorderColorUp;
    private Color buyButtonBorderColorDown;
    Color nullColor = new Color(0,0,0,0);

    // reformmated stuff
    private bool _reformatted;
    /// <summary>
    /// This is set to true by Initialize and by ResizeWithText.
    /// </summary>
    public bool reformatted
    {
        get{return _reformatted;}
    }

    // -------------------------------------------------------------------------------
    public void Initialize( StoreUpgradeData data, int moveDirection, int index = -1 )
    {
        
        _data = data;

        titleLabel.text = _data.name;
        descriptionLabel.text = _data.description;

        if(!isVerticalItem)
        {
            // Both horizontal buttons are hidden first, so only the button that matches the item
            // type is shown again below.
            buyButton.Hide();
            buyIconButton.Hide();

            switch(_data.type)
            {
                case StoreUpgradeData.StoreItemType.Price:
                {
                    buyButton.label.text = _data.price;
                    // Each call adds one subscription, and Remove takes it away before the object
                    // goes back to the pool.
                    buyButton.OnButtonClick += OnButtonClick;

                    // The up-state colours are reapplied because a reused pooled instance can
                    // still carry colours from its previous item.
                    buyButton.border.color = buyButton.colorBorderUp;
                    buyButton.label.color = buyButton.colorBorderUp;
                    buyButton.background.color = buyButton.colorBackgroundUp;
                    buyButton.Show();
					
                    break;
                }

                default: // gold and orbs
                {
                    buyIconButton.label.text = _data.price;
                    buyIconButton.OnButtonClick += OnButtonClick;

                    buyIconButton.border.color = buyIconButton.colorBorderUp;
                    buyIconButton.label.color = buyIconButton.colorBorderUp;
                    buyIconButton.background.color = buyIconButton.colorBackgroundUp;
                    buyIconButton.Show();

                    // icon handling
                    SetButtonIcon();
                    break;
                }
            }
        }
        else  // vertical design buttons
        {
            // The vertical layout shows the price label and orb icon whatever the item type is.
            verticalPriceLabel.text = _data.price;
            verticalPriceLabel.Show();
            verticalOrbIcon.Show();
            buyButtonVertical.OnButtonClick += OnButtonClick;
            buyButtonVertical.Show();
        }

        itemImage.sprite = itemImages[_data.imgNum];
        itemImage.SetNativeSize();

        // -1 is the default value and means "use the index stored in the data".
        if(index == -1)
        {
            _index = data.index;
        }
        else
        {
            _index = index;        
        }

        _reformatted = true;
    }

    public void Remove( bool globalStore )
    {
     
        // All text and the sprite are cleared so the pooled object carries nothing over to its
        // next use.
        titleLabel.text = string.Empty;
        descriptionLabel.text = string.Empty;

        itemImage.sprite = null;

        if(!isVerticalItem)
        {
            // The handler is removed from both buttons; removing a delegate that was never added
            // has no effect.
            buyButton.OnButtonClick -= OnButtonClick;
            buyIconButton.OnButtonClick -= OnButtonClick;

            buyButton.label.text = string.Empty;
            buyIconButton.label.text = string.Empty;
        }
        else
        {
            buyButtonVertical.OnButtonClick -= OnButtonClick;
        }
        

        SetNotification(0);
        
        if(_data != null)
        {
            // This nulls the callback on the data object itself, so anything else holding this
            // data can no longer start the purchase through it.
            if(_data.onPurchaseAction != null)
            {
                _data.onPurchaseAction = null;
            }
        }

        _data = null;

        // The caller chooses which manager's pool takes the transform back.
        if (globalStore)
        {
            ApplicationManager.instance.pool.Despawn(transform);
        }
        else
        {
            MainManager.instance.pool.Despawn(transform);
        }
    }

    /// <summary>
    /// Only the two horizontal buttons are enabled here; the vertical button is left unchanged.
    /// </summary>
    public void EnableInput()
    {
        buyButton.EnableClick();
        buyIconButton.EnableClick();
    }

    /// <summary>
    /// BadClickEffect runs this after its red flash: clicks come back, but the button keeps its
    /// disabled look.
    /// </summary>
    public void EnableInputWithDisableColor()
    {
        buyButton.EnableClick();
        buyIconButton.EnableClick();

        ButtonColorDisable();
    }

    public void DisableInput()
    {
        if(!isVerticalItem)
        {
            buyButton.DisableClick();
            buyIconButton.DisableClick();
        }
        else
        {
            buyButtonVertical.DisableClick();
        }   
    }

    /// <summary>
    /// Type 0 hides the sash, 1 shows a red sash with white text, and 2 shows a yellow sash with
    /// black text. Other values change nothing, and nothing happens if either reference is
    /// unassigned.
    /// </summary>
    public void SetNotification( int notificationType )
    {
        if(notificationLabel && notificationSash)
        {
            switch(notificationType)
            {
                case 0:
                {
                    notificationLabel.text = string.Empty;
                    notificationSash.enabled = false;
                }
                break;

                case 1:     // BONUS 
                {
                    notificationLabel.text = Lingo.localization.Get("store_discount_bonus");
                    notificationLabel.color = Color.white;
                    notificationSash.color = new Color(0.69803923f, 0.12156863f, 0.13333334f);
                    notificationSash.enabled = true;
                }
                break;

                case 2:     // DISCOUNT
                {
                    notificationLabel.text = Lingo.localization.Get("store_discount_label");
                    notificationLabel.color = Color.black;
                    notificationSash.color = ApplicationGlobals.COLOR_UI_YELLOW_BRIGHT;
                    notificationSash.enabled = true;
                }
                break;
            }
        }
    }

    // -------------------------------------------------------------------------------
    // ERROR FEATURE BEHAVIOR
    // -------------------------------------------------------------------------------
    public void BadClickEffect()
    {
        // Input stays off while the flash runs. Each tween goes to red in 0.3 s and yoyos back,
        // 0.6 s in total. Only the icon tween's OnComplete turns input back on, and it does so
        // through EnableInputWithDisableColor.
        DisableInput();

        // Resources missing buttons and indicators
        buyIconButton.border.DOColor(ApplicationGlobals.COLOR_UI_RED_ERROR, 0.3f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutCubic);
        buyIconButton.label.DOColor(ApplicationGlobals.COLOR_UI_RED_ERROR, 0.3f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutCubic);
        buyIconButton.icon.DOColor(ApplicationGlobals.COLOR_UI_RED_ERROR, 0.3f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutCubic).OnComplete(EnableInputWithDisableColor);
        

        // The header counter for the item's currency flashes too, pointing the player to the
        // resource that is short.
        if(_data.type == StoreUpgradeData.StoreItemType.Gold)
        {
            ApplicationManager.instance.ui.header.coinsLabel.DOColor(ApplicationGlobals.COLOR_UI_RED_ERROR, 0.3f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutCubic);
            ApplicationManager.instance.ui.header.coinsIcon.DOColor(ApplicationGlobals.COLOR_UI_RED_ERROR, 0.3f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutCubic);
        }
        else if(_data.type == StoreUpgradeData.StoreItemType.Orbs)
        {
            ApplicationManager.instance.ui.header.orbsLabel.DOColor(ApplicationGlobals.COLOR_UI_RED_ERROR, 0.3f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutCubic);
            ApplicationManager.instance.ui.header.orbsIcon.DOColor(ApplicationGlobals.COLOR_UI_RED_ERROR, 0.3f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutCubic);
        }

        errorSound.Play();

    }

    // When a certain currency changes and the player get notified an UI element gets refreshed to its correct state
    public void Refresh()
    {
        // Price items use the text-only button, which has no icon or affordability state to
        // update.
        if(_data.type != StoreUpgradeData.StoreItemType.Price)
        {
            SetButtonIcon();
        }
    }

    public void LockPurchase()
    {
        // Only the horizontal text button is relabelled and disabled.
        buyButton.label.text = Lingo.localization.Get("store_item_already_purchased");
        buyButton.Disable();
    }
    // -------------------------------------------------------------------------------
    protected override void OnShow()
    {
        if(!isVerticalItem)
        {
            buyButton.EnableClick();
            buyIconButton.EnableClick();
        }
        else
        {
            buyButtonVertical.EnableClick();
        }
    }

    protected override void OnHide()
    {
    }

    // -------------------------------------------------------------------------------
    // MISC OPERATION HELPER FUNCTIONS
    // -------------------------------------------------------------------------------
    private void SetButtonIcon()
    {

        // Orbs Handling
        if(_data.type == StoreUpgradeData.StoreItemType.Orbs)
        {
            buyIconButton.icon.sprite = LibraryManager.GetSprite("btn-icon-orbs");
            buyIconButton.buttonClickAudio = defaultClickSound;

            // int.Parse needs _data.price to be a plain integer string for orb and gold items; any
            // other text throws a FormatException. For example, 40 orbs against a price of "50"
            // greys the button out.
            if (User.Instance.orbs < int.Parse( _data.price ))
            {
                ButtonColorDisable();
            }
            else
            {
                ButtonColorEnable();
            }
        }

        // Gold Handling
        else if(_data.type == StoreUpgradeData.StoreItemType.Gold)
        {
            buyIconButton.icon.sprite = LibraryManager.GetSprite("btn-icon-coins");
            buyIconButton.buttonClickAudio = altClickSound;

            if (User.Instance.coins < int.Parse( _data.price ))
            {
                ButtonColorDisable();
            }
            else
            {
                ButtonColorEnable();
            }
        }
    }

    private void ButtonColorDisable()
    {
        
        // The colours are saved only while the button is not already greyed. Without this check, a
        // second call would overwrite the saved originals with the disabled colour. The colours
        // are compared through their ToString text.
        if(buyIconButton.colorBorderUp.ToString() != buyIconButton.colorButtonDisabled.ToString())
        {

            buyButtonBorderColorUp = buyIconButton.colorBorderUp;
            buyButtonBorderColorDown = buyIconButton.colorBorderDown;
        }

        buyIconButton.colorBorderUp = buyIconButton.colorButtonDisabled;
        buyIconButton.colorBorderDown = buyIconButton.colorButtonDisabled;

        buyIconButton.border.color = buyIconButton.colorButtonDisabled;
        buyIconButton.label.color = buyIconButton.colorButtonDisabled;
        buyIconButton.icon.color = buyIconButton.colorButtonDisabled;

        // With no click audio, a press on an unaffordable button makes no sound.
        buyIconButton.buttonClickAudio = null;
    }

    private void ButtonColorEnable()
    {
        
        // The saved colours are restored only when something was saved. Otherwise the button's
        // current up and down colours stay as they are.
        if(buyButtonBorderColorUp.ToString() != nullColor.ToString())
        {
            buyIconButton.colorBorderUp = buyButtonBorderColorUp;
        }

        if(buyButtonBorderColorUp.ToString() != nullColor.ToString())
        {
            buyIconButton.colorBorderDown = buyButtonBorderColorDown;
        }

        buyIconButton.border.color = buyIconButton.colorBorderUp;
        buyIconButton.label.color = buyIconButton.colorBorderUp;
        // The icon goes back to bright yellow and is not restored from a saved value.
        buyIconButton.icon.color = ApplicationGlobals.COLOR_UI_YELLOW_BRIGHT;
        
        if(_data.type == StoreUpgradeData.StoreItemType.Gold)
        {
            buyIconButton.buttonClickAudio = altClickSound;
        }
        else
        {
            buyIconButton.buttonClickAudio = defaultClickSound;
        }
    }

    private IEnumerator ResizeWithText()
    {
        // Yielding a plain value makes Unity resume the coroutine on the next frame, when the
        // label's height is read.
        yield return descriptionLabel.GetRectHeight() > 0;

        // The new height is the old height plus the label height plus 120 of padding.
        rectTransform.SetHeight( rectTransform.GetHeight() + descriptionLabel.GetRectHeight() + 120 );
        
        _reformatted = true;
    }

    private void SpawnMovement( int dir )
    {
        Vector3 targetPos = rectTransform.localPosition;
        Vector3 adjustedStartPos = targetPos;

        // Example: with a target y of 200 and index 2, the start y is 200 - 100 - 20 = 80.
        adjustedStartPos.y += _spawnYOffset + (_spawnYOffsetAdd * _index);

        // A positive dir negates the whole start y, so 80 becomes -80.
        if(dir > 0)
        {
            adjustedStartPos.y *= -1;
        }
        
        rectTransform.position = adjustedStartPos;
        
        StartCoroutine(WaitAndMove( targetPos ));
    }

    private IEnumerator WaitAndMove(Vector3 targetPos)
    {
        // Items wait in turn, index times 0.1 s, before moving to their target over 0.3 s.
        yield return new WaitForSeconds(_delaySpawnTime * _index);
        rectTransform.DOLocalMove(targetPos, _spawnMoveTime).SetEase(Ease.OutExpo);
    }

    // -------------------------------------------------------------------------------
    // BUTTON EVENT HANDLER & STUFF
    // -------------------------------------------------------------------------------
    public void OnPointerClick( PointerEventData data ) {}

    public void OnButtonClick()
    {
        // Remove nulls this callback, so a click that arrives after Remove does nothing.
        if(_data.onPurchaseAction != null)
        {
            _data.onPurchaseAction();
        }
    }
    // -------------------------------------------------------------------------------
}
