/*
 * Builds a list of module configurations from a Hashtable's values and ignores the keys. Each
 * value is validated with CheckConfiguration and then inserted so the list stays in ascending
 * Order. Enumeration and the indexer expose that sorted order. Each value must be a
 * ModuleConfiguration, or the foreach cast throws InvalidCastException.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using CoDIA.Infrastructure.Configuration;
using CoDIA.Services.CmnMainMenuModule.Configuration;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Managers.Configuration
{
    class ModuleConfigurationList : IEnumerable
    {
        ArrayList _list;

        public ModuleConfigurationList(Hashtable configuration)
        {
            _list = new ArrayList();

            foreach (ModuleConfiguration value in configuration.Values)
            {
                value.CheckConfiguration();
                Add(value); 
            }
        }

        public IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        /// <summary>
        /// This is an insertion sort. The value goes before the first entry whose Order is strictly
        /// greater, so equal orders keep arrival order. For example, with orders [1,3,3], adding 2
        /// lands at index 1, and adding 3 is appended at the end.
        /// </summary>
        private void Add(ModuleConfiguration value)
        {
            bool added = false;
            for (int i = 0; i < _list.Count; i++)
            {
                if (this[i].Order > value.Order)
                {
                    _list.Insert(i, value);
                    added=true;
                    break;
                }
            }

            if (!added)
            {
                _list.Add(value);
            }
        }

        public ModuleConfiguration this[int index]
        {
            get { return _list[index] as ModuleConfiguration; }
        }
        public int Count
        {
            get { return _list.Count; }
        }
    }
}
