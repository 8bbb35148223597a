/*
 * Base for UI screens. Awake does one-time setup guarded by _inited: it activates NodeStorage
 * objects, collects popup hints, wraps each child Button so clicks reach OnBtnClick, and then
 * calls the OnStart hook for subclasses. OnShow calls Awake itself if setup has not run, so a
 * screen shown before Unity woke it is still set up. The owning ScreenManager comes in through
 * SetManager, and the base click handler treats btn_close and btn_close_bkg as a move back to the
 * previous screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

class GuiScreen : MonoBehaviour
{
  protected bool _inited;

  protected Action _handler0;
  protected Action _handler1;

  protected ScreenManager _manager;

  protected string _showTag;
  protected int _showParam;

  protected PopupHint[] _hints;

  public bool IsFullscreen;
  public GameObject[] NodeStorage;
  public bool ShowBase;
	public bool ShowResPanel;

  public string TipKey;
  public string RibbonKey;

  protected bool _reposition = true;

  protected List<xButton> _buttons = new List<xButton>();

  public bool ShowBlur = true;

  protected virtual void Awake()
  {
    // OnShow may call Awake by hand before Unity does; the later Unity call then returns here.
    if (_inited)
    {
      return;
    }

    if (NodeStorage != null)
    {
      foreach (GameObject g in NodeStorage)
      {
        if (g != null)
        {
          // Nodes are activated before the child searches below because GetComponentsInChildren
          // skips inactive objects by default; otherwise their hints and buttons would be missed.
          g.SetActive(true);
        }
      }
    }

    _hints = GetComponentsInChildren<PopupHint>();

    InitButtons();

    if (BuildSettings.UseBundles || DataLoader.WebGl)
    {
      Helper.HackBundleMaterials(gameObject);
    }

    // OnStart runs after the buttons are wrapped, so subclasses can use GetButton in it.
    OnStart();

    _inited = true;
  }

  protected virtual void OnStart()
  {
  }

  public void ShowBaseScreen()
  {
    if (ScreenManager.Instance == null)
    {
      return;
    }

    BaseScreen bs = ScreenManager.Instance.BaseScreen();
    BaseScreenPlace bp = GetComponentInChildren<BaseScreenPlace>();

    // The shared base screen is moved under this screen's BaseScreenPlace only when the screen has
    // a place, wants it, and one exists. It then gets this screen's blur, resource panel, tip and
    // ribbon settings.
    if (bp != null && ShowBase && bs != null)
    {
      bs.transform.SetParent(bp.transform);
      bs.gameObject.SetActive(ShowBase);
      if (ShowBase)
      {
        bs.SetBlurVis(ShowBlur);
				bs.SetResVis(ShowResPanel);
        bs.SetTipKey(TipKey);
        bs.SetRibbonKey(RibbonKey);
      }
    }
  }

  public void SetManager(ScreenManager manager)
  {
    _manager = manager;
    // Screens with their own Canvas are re-centred on their parent when attached.
    if (GetComponent<Canvas>() != null)
    {
      transform.localPosition = new Vector3(0f, 0f, 0f);
    }
  }
  private void InitButtons()
  {
    var allButtons = GetComponentsInChildren<Button>();
    foreach (Button b in allButtons)
    {
      _buttons.Add(new xButton(OnBtnClick, b));
    }
  }
  public virtual void SetupShowingParams(string showTag, int param)
  {
    _showTag = showTag;
    _showParam = param;
  }

  public bool Visible
  {
    get
    {
      return gameObject.activeSelf;
    }
    set
    {
      this.gameObject.SetActive(value);
    }
  }
  public virtual void OnShow()
  {
    if (!_inited)
    {
      Awake();
    }
    // As the last sibling, this screen draws above the other UI under the same parent.
    transform.SetAsLastSibling();

    // Every hint is hidden each time the screen is shown; ShowHint opens them one at a time.
    foreach (PopupHint hint in _hints)
    {
      hint.gameObject.SetActive(false);
    }

    ShowBaseScreen();
  }
  public virtual void OnHide()
  {
  }

  public virtual void OnBtnClick(Button btn)
  {
    if (_manager != null)
    {
      if (btn.name == "btn_close" || btn.name == "btn_close_bkg")
      {
        _manager.MoveScreenBack();
      }
    }
  }

  public T GetChild<T>(string n) where T:Component
  {
    return Helper.GetChild<T>(gameObject, n);
  }
  protected xButton GetButton(string n)
  {
    // Returns the first wrapped button with that name, or null if there is none.
    return _buttons.FirstOrDefault(btn => btn.Obj.name == n);
  }
  public void SetHandlers(Action handler0 = null, Action handler1 = null)
  {
    _handler0 = handler0;
    _handler1 = handler1;
  }

  public void ShowHint(string hintName)
  {
    // Only the first hint with a matching name is affected; the same holds for the two methods
    // below.
    foreach (PopupHint hint in _hints)
    {
      if (hint.name == hintName)
      {
        hint.Show();
        break;
      }
    }
  }

  public void ShowHint(string hintName, Vector3 pos)
  {
    foreach (PopupHint hint in _hints)
    {
      if (hint.name == hintName)
      {
        hint.Show();
        hint.transform.position = pos;
        break;
      }
    }
  }
  public void SetHintText(string hintName, string text)
  {
    foreach (PopupHint hint in _hints)
    {
      if (hint.name == hintName)
      {
        hint.SetText(text);
        break;
      }
    }
  }

  public GameObject GetNode(string n)
  {
    foreach (GameObject g in NodeStorage)
    {
      if (g.name == n)
      {
        return g;
      }
    }
    return null;
  }
}
