/*
 * Builds the login scene in memory for the host program, which calls setPaths before build.
 * setPaths points Application's data and persistent paths at folders on disk and fixes the screen
 * size. build creates every object, sets the scripts' fields through reflection, and then
 * activates the camera, UI Root and LoginScene roots. show then reads back what is visible, and
 * the public fields keep the roots so that Program can send messages to them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds the login scene's objects as the scene file would: each object is made inactive, its
/// serialized fields are set, and then it is activated, so its scripts wake with their fields set.
/// </summary>
public class LoginSceneBuilder
{
    /// <summary>
    /// Null until build runs; build fills these three scene roots and activates them.
    /// </summary>
    public GameObject goCamera;
    public GameObject goUIRoot;
    public GameObject goLoginScene;

    /// <summary>
    /// The popup prefabs: assets, not in the scene, so they stay inactive.
    /// </summary>
    public GameObject goNetworkError;
    public GameObject goLoading;
    public GameObject goConfirm;
    public GameObject goToast;

    /// <summary>
    /// The repository plays the installed app: the folder above this program that holds assets/.
    /// </summary>
    public static string findDataPath()
    {
        // The search starts at the program's own folder, not the current directory.
        DirectoryInfo di = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        // The walk goes up one parent at a time. For example, from /repo/host/bin it checks
        // /repo/host/bin/assets, then /repo/host/assets, then /repo/assets. If no folder up to the
        // root has an assets folder, the current directory is used instead.
        while (di != null && !Directory.Exists(Path.Combine(di.FullName, "assets")))
        {
            di = di.Parent;
        }
        return di == null ? Environment.CurrentDirectory : di.FullName;
    }

    public static void setPaths(string strPersistentPath)
    {
        Application.dataPath = findDataPath();
        // CreateDirectory does nothing when the folder already exists, so reruns can keep the same
        // persistent folder.
        Directory.CreateDirectory(strPersistentPath);
        Application.persistentDataPath = strPersistentPath;
        // A fixed 1280x720 screen, as a desktop window of that size would report.
        Screen.width = 1280;
        Screen.height = 720;
    }

    public void build()
    {
        // Every root made here starts inactive (see newObject), so no script on it runs before its
        // fields are set below.
        goCamera = newObject("Camera", null);
        goCamera.AddComponent<Camera>();
        goCamera.AddComponent<UICamera>();
        goCamera.AddComponent<UICameraAdjustor>();
        goCamera.AddComponent<YZSdkScript>();

        // Each popup is a parentless root holding a UIPanel and is never activated here. The
        // popups are not children of UI Root; they are reached only through the widget's fields.
        goNetworkError = newPrefab("NetworkErrorWidget");
        set(goNetworkError.AddComponent<NetworkErrorWidget>(), "btnSure", newObject("btnSure", goNetworkError));

        goLoading = newPrefab("LoadingWidget");
        goLoading.AddComponent<LoadingWidget>();

        goConfirm = newPrefab("ConfirmWidget");
        YZConfirmWidget confirm = goConfirm.AddComponent<YZConfirmWidget>();
        string[] strButtons = { "Cancel", "Ok", "Sure" };
        // For "Ok" this makes btnOk under ConfirmWidget and labOk under btnOk, and sets the
        // confirm widget's fields of the same two names.
        foreach (string strButton in strButtons)
        {
            GameObject btn = newObject("btn" + strButton, goConfirm);
            set(confirm, "btn" + strButton, btn);
            set(confirm, "lab" + strButton, newLabel("lab" + strButton, btn));
        }
        set(confirm, "btnMask", newObject("btnMask", goConfirm));
        set(confirm, "labContent", newLabel("labContent", goConfirm));
        set(confirm, "bgWidget", newObject("bgWidget", goConfirm).AddComponent<UISprite>());

        goToast = newPrefab("ToastWidget");
        set(goToast.AddComponent<YZToast>(), "labToast", newLabel("labToast", goToast));

        goUIRoot = newObject("UI Root", null);
        YZLoginWidget widget = goUIRoot.AddComponent<YZLoginWidget>();
        set(widget, "networkErrorWidget", goNetworkError);
        set(widget, "loadingWidget", goLoading);
        set(widget, "confirmWidget", goConfirm);
        set(widget, "toastWidget", goToast);

        goLoginScene = newObject("LoginScene", null);
        LoginScene scene = goLoginScene.AddComponent<LoginScene>();
        set(scene, "labStatus", newLabel("labStatus", goLoginScene));
        set(scene, "labVersion", newLabel("labVersion", goLoginScene));
        GameObject winButton = newObject("winButton", goLoginScene);
        set(scene, "winButton", winButton);
        set(scene, "tpWinButton", newTween(winButton));
        set(scene, "btnLogin", newObject("btnLogin", winButton));
        set(scene, "iptAccount", newObject("iptAccount", winButton).AddComponent<UIInput>());
        GameObject mobileButton = newObject("mobileButton", goLoginScene);
        set(scene, "mobileButton", mobileButton);
        set(scene, "tpMobileButton", newTween(mobileButton));
        set(scene, "btnFacebook", newObject("btnFacebook", mobileButton));
        set(scene, "btnGuest", newObject("btnGuest", mobileButton));
        set(scene, "progress", newObject("progress", goLoginScene).AddComponent<UIProgressBar>());

        // This runs last, after every field is set. Children were left active, so they come alive
        // together with their root.
        goCamera.SetActive(true);
        goUIRoot.SetActive(true);
        goLoginScene.SetActive(true);
    }

    /// <summary>
    /// The active labels of the scene and its popups, "name: text" a line, then the open popups.
    /// </summary>
    public List<string> show()
    {
        List<string> lines = new List<string>();
        GameObject[] roots = { goLoginScene, goUIRoot };
        foreach (GameObject goRoot in roots)
        {
            List<UILabel> labels = new List<UILabel>();
            // With false, only labels that are active in the hierarchy are collected. A label
            // under an inactive popup therefore gives no line.
            goRoot.GetComponentsInChildren<UILabel>(false, labels);
            foreach (UILabel label in labels)
            {
                lines.Add(label.name + ": " + label.text);
            }
        }
        // Only direct children of UI Root count as popups, each judged by its own active flag.
        for (int i = 0; i < goUIRoot.transform.childCount; ++i)
        {
            GameObject goPopup = goUIRoot.transform.GetChild(i).gameObject;
            if (goPopup.activeSelf)
            {
                lines.Add("popup: " + goPopup.name);
            }
        }
        return lines;
    }

    static GameObject newObject(string strName, GameObject goParent)
    {
        GameObject go = new GameObject(strName);
        // Only roots are made inactive; a child keeps the default active flag and follows its
        // root's state.
        if (goParent == null)
        {
            go.SetActive(false);
        }
        else
        {
            go.transform.parent = goParent.transform;
        }
        return go;
    }

    static GameObject newPrefab(string strName)
    {
        GameObject go = newObject(strName, null);
        go.AddComponent<UIPanel>();
        return go;
    }

    static UILabel newLabel(string strName, GameObject goParent)
    {
        return newObject(strName, goParent).AddComponent<UILabel>();
    }

    static TweenPosition newTween(GameObject go)
    {
        TweenPosition tween = go.AddComponent<TweenPosition>();
        // The tween slides its object up from 200 units below to its place over 0.3 seconds.
        tween.from = new Vector3(0, -200, 0);
        tween.to = Vector3.zero;
        tween.duration = 0.3f;
        return tween;
    }

    /// <summary>
    /// Sets a serialized field, as the scene file does.
    /// </summary>
    static void set(object target, string strField, object value)
    {
        // GetField on a derived type does not return private fields declared on a base class, so
        // the loop walks up the base types until one declares the name. If no type declares it,
        // type becomes null and the next GetField call throws.
        Type type = target.GetType();
        while (type.GetField(strField, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) == null)
        {
            type = type.BaseType;
        }
        type.GetField(strField, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
