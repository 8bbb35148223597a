/*
 * Fills a buy button with one or more price entries. Awake collects child Images named price0,
 * price1 and so on until a name is missing, and wraps each one in a PriceBlock that holds its
 * value text and icon. Setup hides the whole button when every price is zero; otherwise it fills
 * the blocks from the front and hides the unused ones.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Wraps one price child, which must contain children named "txt_price_val" and "price_icon".
/// </summary>
internal class PriceBlock
{
    private GameObject _view;
    private Text _val;
    private Image _icon;
    public PriceBlock(GameObject view)
    {
        _view = view;
        _val = Helper.GetChild<Text>(_view, "txt_price_val");
        _icon = Helper.GetChild<Image>(_view, "price_icon");
    }
    public bool Visible
    {
        get
        {
            return _view.activeSelf;
        }
        set
        {
            _view.SetActive(value);
        }
    }
    public void Setup(int val, Sprite icon)
    {
        _val.text = val.ToString();
        // A null icon keeps the current sprite, and the single-price Setup depends on this.
        if (icon != null)
        {
            _icon.sprite = icon;
        }
    }
}

internal class BuyButtonWithPrice : MonoBehaviour
{
    private Text _buy;
    private readonly List<PriceBlock> _prices = new List<PriceBlock>();

    private void Awake()
    {
        // Skips when already set up; _buy is assigned last, so a repeated call does not add the
        // blocks twice.
        if (_buy != null)
        {
            return;
        }

        int i = 0;
        Image img = Helper.GetChild<Image>(gameObject, "price" + i);
        while (img != null)
        {
            _prices.Add(new PriceBlock(img.gameObject));
            i++;
            img = Helper.GetChild<Image>(gameObject, "price" + i);
        }

        _buy = Helper.GetChild<Text>(gameObject, "txt_buy");
    }

    /// <summary>
    /// Fills only the first block and keeps its existing icon; the other blocks keep their
    /// visibility. It needs at least one child named price0.
    /// </summary>
    public void Setup(int price)
    {
        gameObject.SetActive(price > 0);
        _prices[0].Setup(price, null);
    }
    public void Setup(int wood, int stone, int gold)
    {
        gameObject.SetActive(wood > 0 || stone > 0 || gold > 0);
        if (gameObject.activeSelf)
        {
            int a = 0;
            // Moves the non-zero prices to the front. For example, wood 0, stone 5 and gold 3 put
            // stone in block 0 and gold in block 1, giving a = 2, so only blocks 0 and 1 stay
            // visible. There must be at least as many blocks as non-zero prices.
            if (wood > 0)
            {
                _prices[a++].Setup(wood, ResourcesStorage.GetSprite("GUI/Resources/wood"));
            }
            if (stone > 0)
            {
                _prices[a++].Setup(stone, ResourcesStorage.GetSprite("GUI/Resources/stone"));
            }
            if (gold > 0)
            {
                _prices[a++].Setup(gold, ResourcesStorage.GetSprite("GUI/Resources/gold"));
            }
            for (int i = 0; i < _prices.Count; i++)
            {
                _prices[i].Visible = i < a;
            }
        }
    }
}
