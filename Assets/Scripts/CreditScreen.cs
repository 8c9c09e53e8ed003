using UnityEngine;

/// <summary>
/// The credits roll: shown from the options or after the last chapter, it starts the credits and
/// stops them when left; back returns to the main menu.
/// </summary>
public class CreditScreen : ScreenBase
{
    public Credit Credits;

    public override void OnActivate()
    {
        Credits.StartCredits();
    }

    public override void OnDeactivate()
    {
        Credits.StopCredits();
    }

    public void BackClicked()
    {
        ScreenManager.Instance.SwitchScreen("MainScreen");
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && ScreenManager.Instance.HaveFocus("CreditScreen") && ScreenManager.Instance.isLoadingCompleted)
        {
            BackClicked();
        }
    }
}
