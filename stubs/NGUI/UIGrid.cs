// Stand-in for NGUI: the layouts UIGrid and UITable, and UIScrollView's scroll position.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public bool repositionNow = false;

	void Update()
	{
		if (repositionNow)
		{
			Reposition();
		}
	}

	// Children in child order, cell by cell: along x (Horizontal) or down y (Vertical), a new line
	// after maxPerLine cells when maxPerLine is above 0.
	public void Reposition()
	{
		repositionNow = false;
		int nIdx = 0;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform tf = transform.GetChild(i);
			if (hideInactive && !tf.gameObject.activeSelf)
			{
				continue;
			}
			int nCell = maxPerLine > 0 ? nIdx % maxPerLine : nIdx;
			int nLine = maxPerLine > 0 ? nIdx / maxPerLine : 0;
			float fZ = tf.localPosition.z;
			if (arrangement == Arrangement.Horizontal)
			{
				tf.localPosition = new Vector3(cellWidth * nCell, -cellHeight * nLine, fZ);
			}
			else
			{
				tf.localPosition = new Vector3(cellWidth * nLine, -cellHeight * nCell, fZ);
			}
			++nIdx;
		}
	}
}

// Only the type is used (its children are cleared by the game's tools).
public class UITable : MonoBehaviour
{
}

public class UIScrollView : MonoBehaviour
{
	public float fScrollPos = 0f;

	// 0 is the top, 1 the end.
	public void scrollToPos(float fPercent)
	{
		fScrollPos = Mathf.Clamp01(fPercent);
	}
}
