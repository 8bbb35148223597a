/*
 * A Button subclass that hides its own Image and shows press feedback through a child Animation
 * with clips "btn_down" and "btn_up". Only when no Animation is found does it use a child
 * Animator, setting its float "state" to 2 on press and 0 on release. Pointer enter and pointer
 * down count as a press; exit, up, enable and disable count as a release. Only pointer up plays
 * the click sound, which comes from an optional ClickSoundChoice. The Paint methods swap the
 * sprite on the animating child's Image.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
internal class ButtonAnims : Button
{
    /// <summary>
    /// This field is shared by every instance: any button's press sets it and any release clears
    /// it, so it reflects the latest event and is not a count.
    /// </summary>
    public static bool IsTouched;
    private Animator _animator;
    private Animation _anims;
    /// <summary>
    /// Set on press and cleared on release; Update uses it to catch a mouse release that happens
    /// away from the button.
    /// </summary>
    private bool _isDown;
    private Image _color;
    private ClickSound _click;

    protected override void Awake()
    {
        base.Awake();
        _anims = GetComponentInChildren<Animation>();
        if (_anims == null)
        {
            _animator = GetComponentInChildren<Animator>();
        }
        Image img = GetComponent<Image>();
        // Alpha 0 hides the required root Image, so the visible art comes from the animated child.
        img.color = new Color(1, 1, 1, 0);

        ClickSoundChoice cs = GetComponent<ClickSoundChoice>();
        // Without a ClickSoundChoice on the same object, the Simple sound is used.
        _click = cs != null ? cs.Click : ClickSound.Simple;
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        // A non-interactable button still passes the event to the base class but gets no animation
        // and no state change.
        if (!interactable)
        {
            return;
        }
        if (_animator != null)
        {
            _animator.SetFloat("state", 2);
        }
        if (_anims != null && _anims.enabled && _anims.GetClip("btn_down") != null)
        {
            _anims.Play("btn_down");
        }
        IsTouched = true;
        _isDown = true;
    }
    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        if (!interactable)
        {
            return;
        }
        if (_animator != null)
        {
            _animator.SetFloat("state", 2);
        }
        if (_anims != null && _anims.enabled && _anims.GetClip("btn_down") != null)
        {
            _anims.Play("btn_down");
        }
        IsTouched = true;
        _isDown = true;
    }

    /// <summary>
    /// Returns the visuals to the released look each time the object becomes active, and clears the
    /// shared touch flag.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        if (_animator != null)
        {
            _animator.SetFloat("state", 0);
        }
        if (_anims != null && _anims.enabled && _anims.GetClip("btn_up") != null)
        {
            _anims.Play("btn_up");
        }
        IsTouched = false;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Also clears _isDown, so Update does not act on a press left over from before the object
        // was disabled.
        if (_animator != null)
        {
            _animator.SetFloat("state", 0);
        }
        if (_anims != null && _anims.enabled && _anims.GetClip("btn_up") != null)
        {
            _anims.Play("btn_up");
        }
        IsTouched = false;
        _isDown = false;
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        if (!interactable)
        {
            return;
        }

        if (_animator != null)
        {
            _animator.SetFloat("state", 0);
        }
        if (_anims != null && _anims.enabled && _anims.GetClip("btn_up") != null)
        {
            _anims.Play("btn_up");
        }
        IsTouched = false;
        _isDown = false;

    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        // The base handler runs before the interactable check, so selection state updates even
        // when the button is not interactable.
        base.OnPointerUp(eventData);
        if (!interactable)
        {
            return;
        }

        if (_animator != null)
        {
            _animator.SetFloat("state", 0);
        }
        if (_anims != null && _anims.enabled && _anims.GetClip("btn_up") != null)
        {
            _anims.Play("btn_up");
        }

        // Plays the sound only on this release path, while leaving the button through exit is
        // silent.
        ScreenManager.PlayClickSound(_click);

        IsTouched = false;
        _isDown = false;
    }

    /// <summary>
    /// Dropping both references makes later pointer events, OnEnable, OnDisable and Update skip all
    /// animation. CheckColorImage can then only use an Image it has already cached.
    /// </summary>
    public void DisableAnims()
    {
        _anims = null;
        _animator = null;
    }

    /// <summary>
    /// Lazily caches the Image on whichever animating child is set. Once cached, the same Image is
    /// reused even after DisableAnims.
    /// </summary>
    private void CheckColorImage()
    {
        if (_color == null)
        {
            if (_anims != null)
            {
                _color = _anims.GetComponent<Image>();
            }
            if (_animator)
            {
                _color = _animator.GetComponent<Image>();
            }
        }
    }

    public void PaintToGrey()
    {
        // Each Paint method does nothing when neither animating child exists and no Image was
        // cached before.
        CheckColorImage();
        if (_color != null)
        {
            _color.sprite = ResourcesStorage.GetSprite("GUI/bnt_grey");
        }
    }
    public void PaintToGreen()
    {
        CheckColorImage();
        if (_color != null)
        {
            _color.sprite = ResourcesStorage.GetSprite("GUI/btn_green");
        }
    }
    public void PaintToRed()
    {
        CheckColorImage();
        if (_color != null)
        {
            _color.sprite = ResourcesStorage.GetSprite("GUI/btn_red");
        }
    }
    public void PaintToBlue()
    {
        CheckColorImage();
        if (_color != null)
        {
            _color.sprite = ResourcesStorage.GetSprite("GUI/btn_blue");
        }
    }

    private void Update()
    {
        // Catches a release that happens outside the button: the button is still marked as
        // pressed, but no mouse button is held. Only the Animation path plays btn_up here, and
        // _isDown is cleared only on that path.
        if (_isDown && !Input.GetMouseButton(0))
        {
            if (_anims != null)
            {
                _anims.Play("btn_up");
                _isDown = false;
            }
        }
    }
}
