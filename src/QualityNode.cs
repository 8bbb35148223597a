/*
 * Drives the quality indicators of reward items. Each QualityNode holds five images under one view
 * and shows only the one that matches a quality index. ItemWithQuality keeps three such nodes
 * ("quallity", "jem", "quallity_frame") and sets them together. DoAwake builds these nodes, so it
 * has to run before SetupQuality or GetQualityVal.
 */
using UnityEngine;
using UnityEngine.UI;

class QualityNode
{
	readonly GameObject _view;
	int _qualityVal;
	readonly Image[] _quality = new Image[5];

	public QualityNode(GameObject view, string prefix)
	{
		_view = view;
		if(_view != null)
		{
			for (int i = 0; i < _quality.Length; ++i)
			{
				// Image names take the prefix plus a 1-based suffix, so slot 0 is the prefix
				// followed by "1".
				_quality[i] = Helper.GetChild<Image>(_view, prefix + (i + 1));
			}
		}
	}

	public void Setup(int quality)
	{
		// With no view, nothing is stored, so GetValue keeps returning the default of 0.
		if (_view == null)
			return;

		_qualityVal = quality;
		// Only the image at index quality stays enabled. Quality 2 shows the third image, -1 hides
		// the whole view, and 5 or more keeps the view on with no image shown.
		_view.SetActive(quality >= 0);

		for (int i = 0; i < _quality.Length; ++i)
		{
			if (_quality[i] != null)
				_quality[i].enabled = quality == i;
		}
	}

	public Color GetColor(int quality)
	{
		// Starts from white and lowers single channels; any quality other than 1 to 4 stays white.
		Color c = Color.white;

		if (quality == 1)              // uncommon
			c.r = 115 / 255.0f;
		else if (quality == 2)    // rare
		{
			c.r = 116 / 255.0f;
			c.g = 191 / 255.0f;
		}
		else if (quality == 3)         // epic
			c.g = 136 / 255.0f;
		else if (quality == 4)         // legend
			c.b = 97 / 255.0f;

		return c;
	}

	public int GetValue()
	{
		return _qualityVal;
	}
}

class ItemWithQuality : ExtMonoBeh
{
	QualityNode _quality;
	QualityNode _jem;
	QualityNode _frame;
	public void DoAwake()
	{
		Transform transform = GetChild<Transform>("quallity");
		_quality = new QualityNode(transform == null ? null : transform.gameObject, "quallity");
		transform = GetChild<Transform>("jem");
		_jem = new QualityNode(transform == null ? null : transform.gameObject, "jem");
		transform = GetChild<Transform>("quallity_frame");
		_frame = new QualityNode(transform == null ? null : transform.gameObject, "quallity_frame");
	}

	public void SetupQuality(int quality)
	{
		_quality.Setup(quality);
		_jem.Setup(quality);
		_frame.Setup(quality);
	}

	public Color GetQualityColor(int quality)
	{
		return _quality.GetColor(quality);
	}

	public int GetQualityVal()
	{
		return _quality.GetValue();
	}
}
