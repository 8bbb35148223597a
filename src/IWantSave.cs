/// <summary>
/// Something whose state Saver keeps, in its own section named WanterName.
/// </summary>
public abstract class IWantSave
{
    public string WanterName;

    /// <summary>
    /// Reads the state from the saved section; an empty section when nothing was saved yet.
    /// </summary>
    public abstract void Load(utils.JSONNode data);

    /// <summary>
    /// Writes the state into an empty section.
    /// </summary>
    public abstract void Save(utils.JSONNode data);
}
