namespace GameUI
{
    /// <summary>
    /// What a popup is opened with; each popup derives its own.
    /// </summary>
    [System.Serializable]
    public class PopupParameters
    {
    }
}
