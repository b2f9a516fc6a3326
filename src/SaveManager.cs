using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SaveSystem
{
    /// <summary>
    /// Saves the game to one JSON file under Application.persistentDataPath: SaveData from every
    /// ISaveable in the scene and one record from every item save service, when the player leaves
    /// the factory (quitting here, going back to the menu in BackToMenu and LoadingWindow). On start
    /// it reads the file back, re-creates saved items the scene lacks, removes scene items the save
    /// has no record of and initializes everything (with null when there is no save). It sits on
    /// the scene's root object, so its CustomStart runs after every CustomAwake and before every
    /// other CustomStart.
    /// </summary>
    public class SaveManager : MonoBehaviour, IServiceLocatorComponent, IStartable
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            TypeNameHandling = TypeNameHandling.Auto,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            Formatting = Formatting.Indented,
        };

        [SerializeField] private string _fileName = "save.json";

        [ServiceLocatorComponent(true)]
        private ItemsManager _itemsManager;

        public ServiceLocator MyServiceLocator { get; set; }

        private string FilePath => Path.Combine(Application.persistentDataPath, _fileName);

        public void CustomStart()
        {
            Load();
        }

        private void OnApplicationQuit()
        {
            Save();
        }

        public void Save()
        {
            SaveData data = new SaveData();

            foreach (ISaveable<SaveData> saveable in FindAll<ISaveable<SaveData>>())
            {
                data = saveable.CollectData(data);
            }

            foreach (ISaveable<ServerPlayerSaveData> player in FindAll<ISaveable<ServerPlayerSaveData>>())
            {
                data.PlayerSaveData = player.CollectData(data.PlayerSaveData);
            }

            // A typed item service builds its own record, so the one it returns is kept.
            foreach (ItemSaveService service in FindAll<ItemSaveService>())
            {
                data.Items.Add(service.CollectData(new ItemSaveData()));
            }

            File.WriteAllText(FilePath, JsonConvert.SerializeObject(data, Settings));
        }

        public void Load()
        {
            SaveData save = File.Exists(FilePath) ? JsonConvert.DeserializeObject<SaveData>(File.ReadAllText(FilePath), Settings) : null;

            foreach (ISaveable<SaveData> saveable in FindAll<ISaveable<SaveData>>())
            {
                Initialize(saveable, save);
            }

            foreach (ISaveable<ServerPlayerSaveData> player in FindAll<ISaveable<ServerPlayerSaveData>>())
            {
                Initialize(player, save?.PlayerSaveData);
            }

            List<ItemSaveData> items = save?.Items ?? new List<ItemSaveData>();
            List<ItemSaveService> services = FindAll<ItemSaveService>();
            foreach (ItemSaveService service in services)
            {
                ItemSaveData item = items.FirstOrDefault(saved => saved.GUID == service.GUID);
                // A scene item the save has no record of was gone when the game was saved.
                if (save != null && item == null)
                {
                    Destroy(service.gameObject);
                    continue;
                }

                Initialize(service, item);
            }

            Recreate(items.Where(item => services.All(service => service.GUID != item.GUID)).ToList());
        }

        /// <summary>
        /// Spawns the saved items the scene lacks from their item asset's prefab. An item saved by
        /// several services comes back once: a record goes to a free service of its type on a copy
        /// of the same asset spawned here, else to a new copy. Each copy joins the scene when all
        /// records are handed out and applies them on its CustomStart.
        /// </summary>
        private void Recreate(List<ItemSaveData> items)
        {
            List<(string ItemDataGuid, ServiceLocator Item, List<ItemSaveService> Free)> copies = new();

            foreach (ItemSaveData item in items)
            {
                var copy = copies.FirstOrDefault(spawned => spawned.ItemDataGuid == item.ItemDataGuid && spawned.Free.Any(service => Fits(service, item)));
                if (copy.Item == null)
                {
                    ItemData itemData = _itemsManager.ItemDataDatabase.GetEntry(item.ItemDataGuid);
                    if (itemData == null || itemData.Prefab == null)
                    {
                        Debug.LogWarning($"Saved item {item.GUID} has no item asset to re-create it from.");
                        continue;
                    }

                    ServiceLocator spawned = Instantiate(itemData.Prefab, item.Position.Vector3, item.Rotation.Quaternion);
                    copy = (item.ItemDataGuid, spawned, spawned.GetComponentsInChildren<ItemSaveService>(true).ToList());
                    copies.Add(copy);
                }

                ItemSaveService service = copy.Free.FirstOrDefault(free => Fits(free, item)) ?? copy.Free.FirstOrDefault();
                if (service == null)
                {
                    continue;
                }

                copy.Free.Remove(service);
                service.SetSave(item);
            }

            foreach (var copy in copies)
            {
                SceneServiceLocator.Instance.ConnectObject(copy.Item.transform);
            }
        }

        /// <summary>
        /// True when the service saves records of the item's type.
        /// </summary>
        private static bool Fits(ItemSaveService service, ItemSaveData item)
        {
            for (Type type = service.GetType(); type != null; type = type.BaseType)
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ItemAdditionalSaveService<>))
                {
                    return type.GetGenericArguments()[0] == item.GetType();
                }
            }

            return item.GetType() == typeof(ItemSaveData);
        }

        /// <summary>
        /// A failing Initialize is logged and the others still run, so one faulty part does not
        /// keep the rest of the game unloaded.
        /// </summary>
        private static void Initialize<T>(ISaveable<T> saveable, T save)
        {
            try
            {
                saveable.Initialize(save);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception, saveable as Object);
            }
        }

        private static List<T> FindAll<T>()
        {
            SceneServiceLocator.Instance.TryGetAllServiceLocatorComponentsOfType(out List<T> found, true);
            return found;
        }

        /// <summary>
        /// Writes what Unity's serializer writes: public fields and [SerializeField] or
        /// [SerializeReference] ones (auto-properties' too, under the property's name), no engine
        /// objects or delegates. A class without a parameterless constructor is read into a blank
        /// instance, as Unity does.
        /// </summary>
        private class UnityFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                for (Type type = objectType; type != null && type != typeof(object); type = type.BaseType)
                {
                    members.InsertRange(0, type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(IsSerialized));
                }

                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                if (member.Name.StartsWith("<"))
                {
                    property.PropertyName = member.Name.Substring(1, member.Name.IndexOf('>') - 1);
                }

                if (member is FieldInfo field && field.FieldType == typeof(Enum))
                {
                    property.Converter = new BoxedEnumConverter();
                }

                return property;
            }

            /// <summary>
            /// A serializable class that only enumerates (no collection to add to) is written as its
            /// fields, as Unity does.
            /// </summary>
            protected override JsonContract CreateContract(Type objectType)
            {
                if (objectType.IsSerializable && objectType != typeof(string) && typeof(System.Collections.IEnumerable).IsAssignableFrom(objectType)
                    && !typeof(System.Collections.ICollection).IsAssignableFrom(objectType))
                {
                    return CreateObjectContract(objectType);
                }

                return base.CreateContract(objectType);
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (!objectType.IsAbstract && !objectType.IsValueType
                    && objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                {
                    contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                }

                return contract;
            }

            /// <summary>
            /// A value kept as System.Enum is written with its enum type, so it reads back as that
            /// enum.
            /// </summary>
            private class BoxedEnumConverter : JsonConverter<Enum>
            {
                public override void WriteJson(JsonWriter writer, Enum value, JsonSerializer serializer)
                {
                    writer.WriteValue(value == null ? null : $"{value.GetType().AssemblyQualifiedName}|{Convert.ToInt64(value)}");
                }

                public override Enum ReadJson(JsonReader reader, Type objectType, Enum existingValue, bool hasExistingValue, JsonSerializer serializer)
                {
                    string[] saved = (reader.Value as string)?.Split('|');
                    return saved == null ? null : (Enum)Enum.ToObject(Type.GetType(saved[0]), long.Parse(saved[1]));
                }
            }

            private static bool IsSerialized(FieldInfo field)
            {
                return !field.IsInitOnly && !field.IsNotSerialized
                    && !typeof(Object).IsAssignableFrom(field.FieldType) && !typeof(Delegate).IsAssignableFrom(field.FieldType)
                    && (field.IsPublic || field.IsDefined(typeof(SerializeField)) || field.IsDefined(typeof(SerializeReference)));
            }
        }
    }
}
