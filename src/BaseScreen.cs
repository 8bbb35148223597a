/*
 * Finds a screen's shared pieces by child name in Awake: ribbon title, tip box, resource panel,
 * blur image and close buttons. Both close buttons route to OnClose, which always receives
 * btn_close, and the setters either localize a key through Lang or set text directly.
 */
using StaticData.Lang;
using UnityEngine;
using UnityEngine.UI;

internal class BaseScreen : MonoBehaviour
{
	Text _ribbon;
	Text _tipText;
	Image _tip;
	ResourcePanel _res;
	Button _close;
	Button _closeBkg;
	Image _blur;

	public System.Action<Button> OnClose;

	void Awake()
	{
		if (_ribbon != null) return;
		_blur = GetComponent<Image>();
		_ribbon = Helper.GetChild<Text>(gameObject, "txt_ribbon");
		_res = Helper.GetChild<ResourcePanel>(gameObject, "resource");
		_tip = Helper.GetChild<Image>(gameObject, "tip");
		_tipText = Helper.GetChild<Text>(gameObject, "txt_tip");
		_close = Helper.GetChild<Button>(gameObject, "btn_close");
		// The close buttons are optional children, so each listener is attached only if its button
		// was found.
		if(_close!=null) _close.onClick.AddListener(OnCloseClick);
		_closeBkg = Helper.GetChild<Button>(gameObject, "btn_close_bkg");
		if (_closeBkg != null) _closeBkg.onClick.AddListener(OnCloseClick);
	}

	void OnCloseClick()
	{
		OnClose(_close);	
	}

	public void SetTipKey(string tip)
	{
		// A null or empty key hides the tip box, and the key is translated only when the box is
		// shown.
		_tip.gameObject.SetActive(!string.IsNullOrEmpty(tip));
		if (_tip.gameObject.activeSelf)
        {
            _tipText.text = Lang.Get(tip);
        }
	}

	public void SetRibbonKey(string ribbon)
	{
		_ribbon.text = Lang.Get(ribbon);
	}

	public void SetRibbonText(string ribbon)
	{
		_ribbon.text = ribbon;
	}

	public void SetResVis(bool vis)
	{
		_res.gameObject.SetActive(vis);
	}

	public void SetBlurVis(bool vis)
	{
		_blur.enabled = vis;
	}
}

class BaseScreenPlace : MonoBehaviour
{

}
