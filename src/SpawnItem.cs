/*
 * List entry for one saved spawn layout. It labels itself from the data's name, or "new" when
 * there is no data, and on click passes itself to OnLoad, then highlights itself.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using utils;

class SpawnItem : ExtMonoBeh
{
    private Text _label;
    public UnityAction<SpawnItem> OnLoad;

    private Image _bkg;

    private JSONNode _data;

    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnLoadClick);
        _label = GetChild<Text>("Text");
        _bkg = GetComponent<Image>();
    }

    public void Setup(JSONNode data)
    {
        _data = data;

        Name = _data == null ? "new" : data.GetKey("name", string.Empty);
    }

    public string Name
    {
        get
        {
            return _label.text;
        }
        set
        {
            _label.text = value;
        }
    }

    void OnLoadClick()
    {
        // OnLoad must be assigned before the first click, since it is invoked without a check.
        OnLoad(this);
        Select();
    }

    public JSONNode GetData()
    {
        return _data;
    }

    public void Unselect()
    {
        _bkg.color = Color.white;
    }

    public void Select()
    {
        _bkg.color = Color.white;
        _bkg.color = Color.cyan;
    }
}
