/// <summary>
/// Hook specialised for an ISaveable over SaveData, adding no members.
/// </summary>
public class SaveServiceHook : Hook<ISaveable<SaveData>>
{
    
}
