/*
 * Holds a screen name, a popup layout and a modal flag. ScreenManager pushes these onto its modal
 * stack, either to remember the screen a popup covers or to hold a popup waiting to be shown.
 */
using UnityEngine;

public class ScreenInfo
{
    private string _screenName;
    private ScreenBase.ScreenLayout _screenLayout;
    private bool _isModal;

    public ScreenInfo(string name, ScreenBase.ScreenLayout layout, bool isModal)
    {
        _screenName = name;
        _screenLayout = layout;
        _isModal = isModal;
    }

    public string screenName
    {
        get { return _screenName; }
        set { _screenName = value; }
    }

    public ScreenBase.ScreenLayout screenLayout
    {
        get { return _screenLayout; }
        set { _screenLayout = value; }
    }

    public bool isModal
    {
        get { return _isModal; }
        set { _isModal = value; }
    }
}
