namespace StorageInterface
{
    /// <summary>
    /// Where Storage keeps a value: in PlayerPrefs, or in a file on disk. Callers also name the
    /// location by the same string ("PlayerPrefs", "Disk").
    /// </summary>
    public enum LocationEventData
    {
        PlayerPrefs,
        Disk
    }
}
