// Stand-in for NGUI: the widgets (UIWidget, UILabel, UISprite, UITexture) and NGUIText's alignment.
using System;
using UnityEngine;

public static class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified,
	}
}

public class UIWidget : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint()
		{
		}

		public AnchorPoint(float fRelative)
		{
			relative = fRelative;
		}

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = Mathf.RoundToInt(absolute);
		}
	}

	[SerializeField] protected int nWidth = 100;
	[SerializeField] protected int nHeight = 100;
	[SerializeField] protected int nDepth = 0;
	public Color color = Color.white;

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public int width
	{
		get { return nWidth; }
		// Stored as given; NGUI raises a width below minWidth to minWidth.
		set { nWidth = value; }
	}

	public int height
	{
		get { return nHeight; }
		set { nHeight = value; }
	}

	public int depth
	{
		get { return nDepth; }
		set { nDepth = value; }
	}

	/// <summary>
	/// Empty in this stub; NGUI's version rounds the local position to whole units.
	/// </summary>
	public virtual void MakePixelPerfect()
	{
	}

	// Anchors every side to t: left and bottom at 0, right and top at 1, no offsets.
	public void SetAnchor(Transform t)
	{
		leftAnchor.Set(0f, 0f);
		rightAnchor.Set(1f, 0f);
		bottomAnchor.Set(0f, 0f);
		topAnchor.Set(1f, 0f);
		leftAnchor.target = t;
		rightAnchor.target = t;
		bottomAnchor.target = t;
		topAnchor.target = t;
	}
}

public class UILabel : UIWidget
{
	[SerializeField] private string strText = "";
	public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
	public int fontSize = 20;
	public Color effectColor = Color.black;

	public string text
	{
		get { return strText; }
		set { strText = value == null ? "" : value; }
	}

	// Height is one fontSize per line of text.
	public override void MakePixelPerfect()
	{
		// NGUI measures the text with the font instead of counting lines.
		int nLines = strText.Split('\n').Length;
		height = nLines * fontSize;
	}
}

public class UISprite : UIWidget
{
	[SerializeField] private string strSpriteName = "";

	public string spriteName
	{
		get { return strSpriteName; }
		set { strSpriteName = value; }
	}
}

public class UITexture : UIWidget
{
	[SerializeField] private Texture texMain;

	public Texture mainTexture
	{
		get { return texMain; }
		set { texMain = value; }
	}

	public override void MakePixelPerfect()
	{
		if (texMain != null)
		{
			width = texMain.width;
			height = texMain.height;
		}
	}
}
