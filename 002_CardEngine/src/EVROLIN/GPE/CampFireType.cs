namespace EVROLIN.GPE
{
    /// <summary>
    /// A plain fire, or a fire where heroes camp and wait to be recruited.
    /// </summary>
    public enum CampFireType
    {
        Default,
        CampingHeroes,
    }
}
