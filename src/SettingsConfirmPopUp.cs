using System;

/// <summary>
/// "Reset all data?" confirmation of the settings menu: a PopUp whose confirm button also raises
/// OnResetData. Declining (its button or Cancel) only closes.
/// </summary>
public class SettingsConfirmPopUp : PopUp
{
    public Action OnResetData;

    public void OpenPopUP(Action _onClosed)
    {
        ShowPopUp(_onClosed);
    }

    /// <summary>
    /// Closes as any popup does, so the settings get their input back, then raises the reset.
    /// </summary>
    public void OnConfirmClick()
    {
        ClosePopUp();
        OnResetData?.Invoke();
    }
}
