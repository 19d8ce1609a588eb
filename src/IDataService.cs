/// <summary>
/// Saves and loads data under Application.persistentDataPath; JsonDataService writes it as JSON.
/// </summary>
public interface IDataService
{
    bool SaveData<T>(string RelativePath, T Data, bool Encrypted);
    T LoadData<T>(string RelativePath, bool Encrypted);
}
