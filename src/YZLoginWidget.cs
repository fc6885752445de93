/*
 * Registers itself as the YZWidget through setYZWidget when it starts.
 */
using UnityEngine;

public class YZLoginWidget : YZWidget
{
    void Start()
    {
        YZWidget.setYZWidget(this);
    }
};
