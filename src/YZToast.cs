/*
 * Shows a message in its label and, two seconds later, asks the YZWidget instance to hide the
 * toast, which destroys it.
 */
using UnityEngine;

public class YZToast : MonoBehaviour {

    [SerializeField]
    private UILabel labToast;
    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDestroy()
    {
        CancelInvoke("hideToast");
    }

    //将message内容显示出来
    public void showToast(string strToast)
    {
        // A new message restarts the two-second timer.
        CancelInvoke("hideToast");
        if (labToast != null)
        {
            labToast.text = strToast;
        }
        Invoke("hideToast", 2.0f);
    }

    public void hideToast()
    {
        YZWidget.getInstance().hideToast();
    }
}
