/*
 * Builds a tabbed window: Awake hides the tab template and child prefabs, lets a subclass fill the
 * tab names through initTabString, then createLeftTab makes one toggle per name in the left grid
 * and one child panel per tab under the right object. togList, rightWidget, strTabName, filterTab
 * and paramList all use the tab number as index. showWidget picks the starting tab, moving off a
 * filtered one, and checking a toggle shows its child panel with its int parameter while hiding
 * the rest.
 */
using UnityEngine;
using System.Collections.Generic;

public class YZSwitchWidget : MonoBehaviour 
{

    [SerializeField]
    private GameObject tabItem;            // turnplate tab item
    [SerializeField]
    private UIGrid left;                // left grid
    [SerializeField]
    private GameObject right;                // right
    [SerializeField]
    private GameObject btnClose;            // close button

    [SerializeField]
    protected string[] strTabName = new string[0];            // the turnplate tab name

    [SerializeField]
    private GameObject[] childWidgetPrefab = new GameObject[0];        // the child widget array 
    /// <summary>
    /// Kept parallel to the tabs: a null entry stands for a tab without a child panel.
    /// </summary>
    private List<YZSwitchChildWidget> rightWidget = new List<YZSwitchChildWidget>();        // store the child widget

    [SerializeField]
    private int[] filterTab = new int[0];
    [SerializeField]
    private int[] paramList = new int[0];        // many lua window need have an int param
    /// <summary>
    /// Shared by every instance and bumped once per built window, so each window's toggles get
    /// their own NGUI toggle group: 5000 gives 5000 % 100000 + 5000 = 10000, the next window 10001.
    /// </summary>
    private static long nGroup = 5000;

    private List<UIToggle> togList = new List<UIToggle>();    // the tab toggle list


    void Awake()
    {
        YZTools.visibleGameObject(tabItem, false);
        for (int n = 0; n < childWidgetPrefab.Length; n++ )
        {
            YZTools.visibleGameObject(childWidgetPrefab[n], false);
        }
        
        // Must run before createLeftTab, which reads strTabName.
        initTabString();
        createLeftTab();

        YZTools.addButtonDelegate(btnClose, onCloseClicked);
    }

    void Update()
    {
        
    }

    public virtual void addNewTips(UIToggle[] leftTabs)
    {
        
    }

    public virtual void initTabString()
    {
        
    }

    public void showWidget(int nIdx)
    {
        // A hidden tab cannot be selected, so the request moves to the first visible tab.
        bool bFilter = isInFilterTab(nIdx);
        if (bFilter)
        {
            nIdx = adjustIdx();
        }
        initTabState(nIdx);
        addNewTips(togList.ToArray());
    }

    /// <summary>
    /// Returns the first unfiltered index, e.g. filterTab {0, 2} with three tabs gives 1; if every
    /// tab is filtered it falls back to 0.
    /// </summary>
    private int adjustIdx()
    {
        int nIdx = 0;
        for (int n = 0; n < strTabName.Length; n++)
        {
            if (isInFilterTab(n))
            {
                continue;
            }
            nIdx = n;
            break;
        }
        return nIdx;
    }

    private void createLeftTab()
    {
        if (tabItem == null)
        {
            YZDebug.Log("the tabItem = null");
            return;
        }
        int nCount = strTabName.Length;
        if (nCount == 0)
        {
            YZDebug.Log("the tab count is 0");
            return;
        }

        for (int n = 0; n < strTabName.Length; n++)
        {
            // Copied so each toggle callback keeps its own index rather than the loop variable's
            // final value.
            int nIdx = n;
            GameObject itemTab = NGUITools.AddChild(left.gameObject, tabItem);
            if (itemTab != null)
            {
                UIToggle tog = itemTab.GetComponent<UIToggle>();
                togList.Add(tog);

                tog.@group = (int)(nGroup % 100000) + 5000;
                YZTools.addToggleDelegate(tog, (bool bCheck) =>
                {
                    // The callback fires on uncheck too; only the newly checked tab acts.
                    if (bCheck)
                    {
                        showChildWidget(nIdx);
                    }
                });
                
                UILabel labSelect = YZTools.findComponent<UILabel>(tog.transform, "select/labSelect");
                UILabel labUnselect = YZTools.findComponent<UILabel>(tog.transform, "unselect/labUnselect");

                if (labSelect != null) 
                {
                    labSelect.text = strTabName[n];
                }

                if (labUnselect != null) 
                {
                    labUnselect.text = strTabName[n];
                }

                // Filtered tabs are still created, just inactive, so indices keep matching
                // strTabName.
                bool bFilterIdx = isInFilterTab(n);
                itemTab.SetActive(!bFilterIdx);

                // The child is anchored to right with zero offsets on all four sides, so it
                // stretches to fill that area.
                if (right != null && childWidgetPrefab[n] != null)
                {
                    GameObject childWidget = NGUITools.AddChild(right, childWidgetPrefab[n]);
                    YZTools.visibleGameObject(childWidget, false);
                    YZSwitchChildWidget childWidgetWrap = childWidget.GetComponent<YZSwitchChildWidget>();
                    rightWidget.Add(childWidgetWrap);

                    UIWidget currSwitchItem = childWidget.GetComponent<UIWidget>();
                    if (currSwitchItem != null)
                    {
                        currSwitchItem.SetAnchor(right.transform);
                        currSwitchItem.leftAnchor.Set(0, 0);
                        currSwitchItem.rightAnchor.Set(1, 0);
                        currSwitchItem.topAnchor.Set(1, 0);
                        currSwitchItem.bottomAnchor.Set(0, 0);
                    }
                }
                else
                {
                    // Keeps rightWidget indexed as the tabs.
                    rightWidget.Add(null);
                }
            }
        }

        nGroup++;

        // Lays out the new tabs at once rather than on the grid's next update.
        left.repositionNow = true;
        left.Reposition();
    }

    private bool isInFilterTab(int nIdx)
    {
        bool bInTab = false;
        if (YZSingleton<YZUserInfo>.getInstance().isAllFunctionOpen())
        {
            return bInTab;
        }
        for (int n = 0; n < filterTab.Length; n++)
        {
            if (filterTab[n] == nIdx)
            {
                bInTab = true;
                break;
            }
        }
        return bInTab;
    }

    private void initTabState(int nIdx)
    {
        for (int n = 0; n < strTabName.Length; n++)
        {
            // Hidden toggles are left alone; showWidget never calls showChildWidget itself, so the
            // child panel changes only through the toggle callback.
            if (togList[n] == null || !togList[n].gameObject.activeInHierarchy)
            {
                continue;
            }
            togList[n].@value = (n == nIdx);
        }
    }

    private void showChildWidget(int nIdx)
    {
        for (int n = 0; n < rightWidget.Count; n++)
        {
            if (rightWidget[n] == null)
            {
                continue;
            }

            // Example: paramList {3} makes tab 0 call showWidget(3), while tab 1 has no entry and
            // calls the parameterless showWidget().
            int param = getParam(nIdx);
            if (n == nIdx)
            {
                if (param == -1024)
                {
                    rightWidget[n].showWidget();
                }
                else
                {
                    rightWidget[n].showWidget(param);
                }
            }
            else
            {
                rightWidget[n].hideWidget();
            }
        }
    }

    public virtual void onCloseClicked()
    {

    }

    public int getParam(int nIdx)
    {
        if (paramList.Length > nIdx)
        {
            return paramList[nIdx];
        }
        return -1024;
    }
}
