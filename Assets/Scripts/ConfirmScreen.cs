using UnityEngine;

/// <summary>
/// Asks the options popup's reset to be confirmed: yes forgets the progress in the profile (options
/// and purchases stay). The options popup's mask goes back when it closes.
/// </summary>
public class ConfirmScreen : PopupBase
{
    private OptionsPopup mOptionsPopup;

    public override void Start()
    {
        base.Start();
        mOptionsPopup = GameObject.Find("OptionsPopup").GetComponent<OptionsPopup>();
        mScreenName = "ConfirmScreen";
    }

    public void YesClicked()
    {
        Profile.Instance.ResetProgress();
        Profile.Instance.SaveToDisk();
        HideDialog();
    }

    public void NoClicked()
    {
        HideDialog();
    }

    public override void ScaleDownCompleted()
    {
        mOptionsPopup.ResetMaskPlanePosition();
        base.ScaleDownCompleted();
    }
}
