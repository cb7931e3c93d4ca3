/// <summary>
/// A screen of the UI. UIManager keeps the one in use as ActiveUI and hands it the device's back
/// button; DisableInput blocks touches while the screen animates.
/// </summary>
public interface IUIController
{
    string Name { get; }

    void Show();

    void Hide(bool immediately = false);

    /// <summary>
    /// Called when the back button of the device is pressed.
    /// </summary>
    void OnBackClick();

    void DisableInput();
}
