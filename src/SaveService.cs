using System.Collections.Generic;
using UnityEngine;

namespace SaveSystem
{
    /// <summary>
    /// Saves one part of a larger record: picks the part out of TSave and hands it to every
    /// ISaveable&lt;TData&gt; on this locator and below. The part is filled in place; on load it is
    /// null when nothing was saved.
    /// </summary>
    public abstract class SaveService<TData, TSave> : MonoBehaviour, IServiceLocatorComponent, ISaveable<TSave>
    {
        public ServiceLocator MyServiceLocator { get; set; }

        public TSave CollectData(TSave data)
        {
            TData part = SaveData(data);
            foreach (ISaveable<TData> saveable in GetSaveables())
            {
                saveable.CollectData(part);
            }

            return data;
        }

        public void Initialize(TSave save)
        {
            TData part = SaveData(save);
            foreach (ISaveable<TData> saveable in GetSaveables())
            {
                saveable.Initialize(part);
            }
        }

        protected abstract TData SaveData(TSave data);

        private List<ISaveable<TData>> GetSaveables()
        {
            MyServiceLocator.TryGetAllServiceLocatorComponentsOfType(out List<ISaveable<TData>> saveables, true);
            return saveables;
        }
    }
}
