/*
 * Manages popup windows under the current instance's object: each is instantiated once from a
 * prefab, cached by prefab name, brought to the front on every show and destroyed on hide.
 * Back-to-front order lives in panelList, whose panels get consecutive depths from 200 so the last
 * shown sits on top. Fixed popups come from inspector prefabs; others are loaded by name from the
 * project folder or an asset bundle, with their prefabs cached. setYZWidget must be called first,
 * since showWidget returns null while no instance is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class YZWidget : MonoBehaviour 
{
    private const int WIDGET_BASE_DEPTH = 200;
    [SerializeField]
    private GameObject networkErrorWidget       = null;         // network error notify widget
    [SerializeField]
    private GameObject loadingWidget            = null;         // loading widget
    [SerializeField]
    private GameObject confirmWidget            = null;       // confirm window to notify something to user
    [SerializeField]
    private GameObject toastWidget              = null;         // toast widget

    /// <summary>
    /// Keyed by prefab name, so two prefabs with the same name share one instance.
    /// </summary>
    protected Dictionary<string, GameObject> ditWidget = new Dictionary<string, GameObject>();                  // widget instance
    /// <summary>
    /// Back to front; the last entry gets the highest depth.
    /// </summary>
    protected List<UIPanel> panelList = new List<UIPanel>();                                                    // widget panel list
    /// <summary>
    /// Loaded prefabs by name; entries are never removed here, so later shows skip loading.
    /// </summary>
    protected Dictionary<string, GameObject> bundlePrefab = new Dictionary<string, GameObject>();               // bundle prefab 

    protected static YZWidget _instance = null;

    
    protected GameObject showWidget(GameObject widgetPrefab)
    {
        // Also returns null while the instance object is inactive in the hierarchy.
        if (widgetPrefab == null || _instance == null || !_instance.gameObject.activeInHierarchy)
        {
            return null;
        }

        string strName = widgetPrefab.name;
        // Instantiated only on first show; later shows reuse the same object.
        if (!ditWidget.ContainsKey(strName))
        {
            ditWidget[strName] = NGUITools.AddChild(_instance.gameObject, widgetPrefab);
        }
        
        if (ditWidget[strName] != null)
        {
            bringWidgetToForeground(ditWidget[strName]);
            ditWidget[strName].SetActive(true);
        }
        return ditWidget[strName];
    }
    
    protected T showWidget<T>(GameObject widgetPrefab) where T : MonoBehaviour
    {
        GameObject widget = showWidget(widgetPrefab);
        if (widget == null)
        {
            return null;
        }
        // Looks for T on the root of the instance only.
        return widget.transform.GetComponent<T>();
    }

    protected T showWidget<T>(GameObject widgetPrefab, int nIdx) where T : YZSwitchWidget
    {
        T t = showWidget<T>(widgetPrefab);
        if (t != null)
        {
            // Runs on every show, so a reused switch window is set to the requested tab again.
            t.showWidget(nIdx);
        }
        return t;
    }
    
    protected void hideWidget(GameObject widgetPrefab)
    {
        if (widgetPrefab == null)
        {
            return;
        }

        string strName = widgetPrefab.name;
        if (!ditWidget.ContainsKey(strName) || ditWidget[strName] == null)
        {
            return;
        }
        // Panels leave the order before the object is destroyed, so the rest are renumbered
        // without them; the next show makes a fresh instance from the prefab.
        hideWidgetToBackground(ditWidget[strName]);
        GameObject.Destroy(ditWidget[strName]);
        ditWidget.Remove(strName);
    }

    private void bringWidgetToForeground(GameObject widget)
    {
        List<UIPanel> list = getWidgetPanel(widget);
        if (list == null || list.Count == 0)
        {
            return;
        }
        
        // Each panel moves to the end in ascending depth order, keeping the widget's own layering
        // above all others. Example: two existing panels plus a widget whose panels have depths 5
        // and 1 end as 200, 201, then 202 for the depth-1 panel and 203 for the depth-5 one.
        foreach (UIPanel item in list)
        {
            if (item == null)
            {
                continue;
            }
            if (panelList.Contains(item))
            {
                panelList.Remove(item);
            }
            panelList.Add(item);
        }

        updateAllWidgetPanel();
    }

    private void hideWidgetToBackground(GameObject widget)
    {
        List<UIPanel> list = getWidgetPanel(widget);
        if (list == null || list.Count == 0)
        {
            return;
        }

        foreach (UIPanel item in list)
        {
            if (item == null)
            {
                continue;
            }
            if (panelList.Contains(item))
            {
                panelList.Remove(item);
            }
        }
        
        updateAllWidgetPanel();
    }

    private List<UIPanel> getWidgetPanel(GameObject widget)
    {
        List<UIPanel> list = new List<UIPanel>();
        if (widget == null)
        {
            return list;
        }
        // Passing true includes panels on inactive children.
        widget.GetComponentsInChildren<UIPanel>(true, list);

        if (list != null && list.Count > 1)
        {
            list.Sort(sortPanel);
        }
        return list;
    }

    /// <summary>
    /// Ascending by depth; equal depths compare as 0.
    /// </summary>
    private int sortPanel(UIPanel x, UIPanel y)
    {
        if (x.depth <= y.depth)
        {
            return x.depth == y.depth ? 0 : -1;
        }
        return 1;
    }

    private void updateAllWidgetPanel()
    {
        int nIdx = 0;
        foreach (UIPanel panel in panelList)
        {
            // Destroyed panels compare equal to null in Unity and are skipped without taking a
            // depth.
            if (panel != null)
            {
                panel.depth = WIDGET_BASE_DEPTH + nIdx;
                nIdx++;
            }
        }
    }
    //--------------------------------------------------------------------------------------------------------------------

    public static YZWidget getInstance()
    {
        return _instance;
    }

    public static void setYZWidget(YZWidget currWidget)
    {
        // Clears the new instance's caches so every popup is instantiated afresh under it;
        // bundlePrefab is not cleared, and a null argument throws.
        _instance = currWidget;
        _instance.ditWidget.Clear();
        _instance.panelList.Clear();
    }
    
    public void showNetworkErrorWidget()
    {
        // Closes the SDK login dialog before showing the network error popup.
        YZSdkScript.closeLoginDialog();
        showWidget(networkErrorWidget);
    }
    
    public void hideNetworkErrorWidget()
    {
        hideWidget(networkErrorWidget);
    }
    
    public void showLoadingWidget()
    {
        showWidget(loadingWidget);
    }

    public void hideLoadingWidget()
    {
        hideWidget(loadingWidget);
    }

    public YZConfirmWidget showConfirmWidget(string strMsg)
    {
        // Defaults: one button labelled 确定, no callback, bClickHide false.
        return showConfirmWidget(strMsg, null, "确定", false);
    }
    
    public YZConfirmWidget showConfirmWidget(string strMsg, System.Action callback)
    {
        return showConfirmWidget(strMsg, callback, "确定", false);
    }

    public YZConfirmWidget showConfirmWidget(string strMsg, System.Action callback, string strButtonText)
    {
        return showConfirmWidget(strMsg, callback, strButtonText, false);
    }

    public YZConfirmWidget showConfirmWidget(string strMsg, System.Action callback, string strButtonText, bool bClickHide)
    {
        YZConfirmWidget yzConfirmWidget = showWidget<YZConfirmWidget>(confirmWidget);
        if (yzConfirmWidget != null)
        {
            yzConfirmWidget.confirm(strMsg, callback, strButtonText, bClickHide);
        }

        return yzConfirmWidget;
    }

    public void hideConfirmWidget()
    {
        hideWidget(confirmWidget);
    }
    
    public YZConfirmWidget showQueryWidget(string strMsg, System.Action<bool> callback)
    {
        // Left button is STR_BUTTON_CANCEL, right is 确定.
        return showQueryWidget(strMsg, callback, YZString.STR_BUTTON_CANCEL, "确定", false);
    }

    public YZConfirmWidget showQueryWidget(string strMsg, System.Action<bool> callback, string strLeftButton, string strRightButton)
    {
        return showQueryWidget(strMsg, callback, strLeftButton, strRightButton, false);
    }

    public YZConfirmWidget showQueryWidget(string strMsg, System.Action<bool> callback, string strLeftButton, string strRightButton, bool bClickHide)
    {
        YZConfirmWidget yzConfirmWidget = showWidget<YZConfirmWidget>(confirmWidget);
        if (yzConfirmWidget != null)
        {
            yzConfirmWidget.query(strMsg, callback, strLeftButton, strRightButton, bClickHide);
        }

        return yzConfirmWidget;
    }

    public void showToast(string strToast)
    {
        // The toast reuses one instance while visible; showToast restarts its hide timer.
        YZToast yzToast = showWidget<YZToast>(toastWidget);
        if (yzToast != null)
        {
            yzToast.showToast(strToast);
        }
    }

    public void hideToast()
    {
        hideWidget(toastWidget);
    }

    public virtual void showBundleSwitchWidget(string strPrefabName, int nParam)
    {
        GameObject goPrefab = null;
        string strKey = strPrefabName;
        // The first request loads the prefab in a coroutine and shows it when the callback
        // arrives; a null result caches nothing and shows nothing, so the next call tries again.
        // Two calls before a load finishes start two loads.
        if (!bundlePrefab.ContainsKey(strKey))
        {
            StartCoroutine(loadAssetBundle(strPrefabName, (GameObject prefab) =>
            {
                if (prefab != null)
                {
                    bundlePrefab[strKey] = prefab;
                    YZLuaSwitchPrefab widget = showWidget<YZLuaSwitchPrefab>(prefab);
                    if (widget != null)
                    {
                        widget.show(nParam);
                    }
                }
            }));
        }
        else
        {
            goPrefab = bundlePrefab[strKey];
            YZLuaSwitchPrefab widget = showWidget<YZLuaSwitchPrefab>(goPrefab);
            if (widget != null)
            {
                widget.show(nParam);
            }
        }
    }
    /// <summary>
    /// Same flow as showBundleSwitchWidget, but the window gets no parameter.
    /// </summary>
    public virtual void showBundleWidget(string strPrefabName)
    {
        GameObject goPrefab = null;
        string strKey = strPrefabName;
        if (!bundlePrefab.ContainsKey(strKey))
        {
            StartCoroutine(loadAssetBundle(strPrefabName, (GameObject prefab) =>
            {
                if (prefab != null)
                {
                    bundlePrefab[strKey] = prefab;
                    showWidget<YZLuaPrefab>(prefab);
                }
            }));
        }
        else
        {
            goPrefab = bundlePrefab[strKey];
            showWidget<YZLuaPrefab>(goPrefab);
        }
    }
    
    public IEnumerator loadAssetBundle(string strPrefabName, System.Action<GameObject> callback)
    {
        GameObject obj = null;
        // Without bundles the prefab is read from prefab/Bundle/<name>.prefab under
        // Application.dataPath, made relative; no yield happens on this path, so the callback runs
        // before StartCoroutine returns.
        if (!YZGame.bUseBundle)
        {
            string strFullPath = string.Format("{0}/prefab/Bundle/{1}.prefab", Application.dataPath, strPrefabName);
            strFullPath = YZTools.getRelativePath(strFullPath);

            obj = Resources.LoadAssetAtPath(strFullPath, typeof(GameObject)) as GameObject;
        }
        else
        {
            string strBundlePath = YZTools.getBundlePath(strPrefabName);
            if (!string.IsNullOrEmpty(strBundlePath))
            {
                string strPath = string.Format("file:///" + strBundlePath);
                WWW www = new WWW(strPath);
                // Checks the download every 0.1 seconds until it is done.
                while (!www.isDone)
                {
                    yield return new WaitForSeconds(0.1f);
                }


                if (www.assetBundle != null)
                {
                    // The asset is looked up by the same name as the prefab; Unload(false) drops
                    // the bundle but keeps the loaded prefab.
                    obj = (GameObject)www.assetBundle.Load(strPrefabName, typeof(GameObject));
                    www.assetBundle.Unload(false);
                }
                www.Dispose();
            }
        }

        if (callback != null)
        {
            // Called on every path, with null when nothing was loaded.
            callback(obj);
        }
    }

    public virtual void hideBundleWidget(string strPrefabName)
    {
        // Uses the cached prefab only to find the instance by name; the prefab stays cached, and
        // nothing happens for a name never loaded.
        if (bundlePrefab.ContainsKey(strPrefabName))
        {
            hideWidget(bundlePrefab[strPrefabName]);
        }
    }
}
