/*
 * Loads assets by path, trying mounted asset bundles first and then Resources. The bundles sit in
 * a SortedList keyed by name, so they are searched in name order and the first bundle holding the
 * path wins. Remounting a name replaces the entry without unloading the old bundle.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TELRELIN
{
    public class DataLoadManager : MonoBehaviour
    {
        private SortedList<string, AssetBundle> m_Bundles = new SortedList<string, AssetBundle>();

        public void MountAdd(string pName, AssetBundle pBundle)
        {
            m_Bundles[pName] = pBundle;
        }

        public void UnmountAll()
        {
            foreach (AssetBundle pBundle in m_Bundles.Values)
            {
                // Unload(false) frees each bundle but leaves objects already loaded from it alive.
                pBundle.Unload(false);
            }
            m_Bundles.Clear();
        }

        private T Load<T>(string pPath) where T : Object
        {
            foreach (AssetBundle pBundle in m_Bundles.Values)
            {
                T pObject = pBundle.Load(pPath) as T;
                if (pObject != null)
                {
                    return pObject;
                }
            }
            return Resources.Load(pPath, typeof(T)) as T;
        }

        public GameObject LoadObject(string pPath)
        {
            return Load<GameObject>(pPath);
        }

        public AudioClip LoadAsAudioClip(string pPath)
        {
            return Load<AudioClip>(pPath);
        }
    }
}
