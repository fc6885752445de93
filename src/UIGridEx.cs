/*
 * Keeps a vertical NGUI list of keyed items. addItem makes one prefab child for each unique key,
 * and reposition stacks the children by each item's own height and resizes the widget. The scroll
 * helpers drive the UIScrollView on the parent. itemList and itemKey are parallel lists, so an
 * item and its key share an index and are added and removed together. Adding or deleting moves
 * nothing until reposition is called.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base class for list rows: subclasses fill in setItemInfo and set nHeight, which reposition uses
/// as the row's vertical step.
/// </summary>
public abstract class UIGridExItem : MonoBehaviour
{
	protected string strKey = string.Empty;
	protected int nHeight = 0;

	/// <summary>
	/// 设置信息
	/// </summary>
	public abstract void setItemInfo(object info);

	/// <summary>
	/// 获取高度，滚动用
	/// </summary>
	public int getItemHeight()
	{
		return nHeight;
	}

	/// <summary>
	/// 更新数据
	/// </summary>
	public void updateItemInfo(object info)
	{
		setItemInfo(info);
	}
}

public class UIGridEx : MonoBehaviour
{
	private int nMinHeight = 0;
	private List<UIGridExItem> itemList = new List<UIGridExItem>();
	private List<string> itemKey = new List<string>();

	private UIWidget widget
	{
		get
		{
			// The first read that finds a non-zero height records it as the smallest height the
			// list shrinks to. While nMinHeight is still 0, every read tries again.
			UIWidget wg = gameObject.GetComponent<UIWidget>();
			if (0 == nMinHeight)
			{
				nMinHeight = wg.height;
			}
			return wg;
		}
	}

	/// <summary>
	/// 滚动
	/// </summary>
	private UIScrollView scroll
	{
		get
		{
			// Only a UIScrollView on the direct parent is used; without one, the scroll methods do
			// nothing.
			return gameObject.transform.parent.GetComponent<UIScrollView>();
		}
	}

	void Awake()
	{

	}

	/// <summary>
	/// 列表添加
	/// </summary>
	public T addItem<T>(GameObject itemPrefab, string strKey) where T : UIGridExItem
	{
		// An empty or duplicate key, or a null prefab, returns null without creating a child.
		if (string.IsNullOrEmpty(strKey) || itemKey.Contains(strKey) || null == itemPrefab)
		{
			return null;
		}
		GameObject child = NGUITools.AddChild(gameObject, itemPrefab);
		child.name = strKey;
		YZTools.visibleGameObject(child, true);

		// If the prefab has no T component, one is added, so the caller always gets an item of
		// type T.
		T item = child.GetComponent<T>();
		if (null == item)
		{
			item = child.AddComponent<T>();
		}
		itemList.Add(item);
		itemKey.Add(strKey);

		return item;
	}

	/// <summary>
	/// 滚动到最下面
	/// </summary>
	public void scrollToEnd()
	{
		Invoke("gotoEnd", 0.02f);
	}
	
	private void gotoEnd()
	{
		if (null != scroll)
		{
			scroll.scrollToPos(1.0f);
		}
	}

	/// <summary>
	/// 滚动到最上面
	/// </summary>
	public void scrollToTop()
	{
		Invoke("gotoTop", 0.02f);
	}

	private void gotoTop()
	{
		if (null != scroll)
		{
			scroll.scrollToPos(0.0f);
		}
	}

	/// <summary>
	/// 滚动到指定位置
	/// </summary>
	/// <param name="fPercent">0.0~1.0</param>
	public void scrollToPos(float fPercent)
	{
		if (null != scroll)
		{
			scroll.scrollToPos(fPercent);
		}
	}

	/// <summary>
	/// 重新排序
	/// </summary>
	public void reposition()
	{
		// Stacks items downward from y = 0; heights 40 and 60 place them at 0 and -40 and end
		// nOffset at -100, so the widget takes 100, and never less than the minimum.
		int nOffset = 0;

		for (int i = 0; i < itemList.Count; ++i)
		{
			if (null != itemList[i])
			{
				itemList[i].transform.localPosition = new Vector3(0.0f, nOffset, 0.0f);
				nOffset -= itemList[i].getItemHeight();
			}
		}
		// widget is read here, before the comparison, so the first call records nMinHeight before
		// it is compared.
		widget.height = -nOffset < nMinHeight ? nMinHeight : -nOffset;
	}

	/// <summary>
	/// 列表删除
	/// </summary>
	public void deleteItem(string strKey)
	{
		int nIdx = getItemIdx(strKey);
		if (-1 == nIdx)
		{
			return;
		}
		
		// Destroy takes effect at the end of the frame, while the list entries are removed at
		// once.
		Destroy(itemList[nIdx].gameObject);
		itemList.RemoveAt(nIdx);
		itemKey.RemoveAt(nIdx);
	}

	/// <summary>
	/// 取得item
	/// </summary>
	public T getItem<T>(string strKey) where T : UIGridExItem
	{
		int nIdx = getItemIdx(strKey);
		if (-1 == nIdx)
		{
			return null;
		}
		// The cast throws if the stored item is not a T.
		return (T)itemList[nIdx];
	}

	/// <summary>
	/// 取得指定key索引
	/// </summary>
	private int getItemIdx(string strKey)
	{
		int nIdx = -1;
		if (string.IsNullOrEmpty(strKey))
		{
			return nIdx;
		}
		for (int i = 0; i < itemKey.Count; ++i)
		{
			if (itemKey[i] == strKey)
			{
				nIdx = i;
				break;
			}
		}
		return nIdx;
	}

	/// <summary>
	/// 取得指定key的比例位置
	/// </summary>
	public float getItemPercent(string strKey)
	{
		int nIdx = getItemIdx(strKey);
		if (-1 == nIdx)
		{
			return -1.0f;
		}
		// The position is one-based over the count: index 0 of 4 gives 0.25 and the last index
		// gives 1.0. An unknown key gives -1.
		return (nIdx + 1) * 1.0f / itemList.Count;
	}

	/// <summary>
	/// 清空
	/// </summary>
	public void clearList()
	{
		YZTools.clearTargetChildren(gameObject);
		itemList.Clear();
		itemKey.Clear();
	}

	public void OnDestroy()
	{
		clearList();
	}
}
