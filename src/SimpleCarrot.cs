using UnityEngine;

/// <summary>
/// The carrot both carrot prefabs carry; the small and the big carrot differ only in their value.
/// Collecting it hides its sprite; Reset shows it again when the pool hands it out anew.
/// </summary>
public class SimpleCarrot : Carrot
{
    public override void Reset()
    {
        base.Reset();
        transform.GetChild(0).gameObject.SetActive(true);
    }

    public override void OnCollected()
    {
        base.OnCollected();
        transform.GetChild(0).gameObject.SetActive(false);
    }
}
