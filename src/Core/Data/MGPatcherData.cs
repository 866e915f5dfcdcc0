/*
 * Holds patcher settings as a Unity asset: current version, version and patch locations, game
 * name, patch name format, direct-update flag and starting scene index.
 */
using UnityEngine;

namespace MGPatcherClient.Core.Data
{
    [System.Serializable]
    public class MGPatcherData : ScriptableObject
    {
        [SerializeField]
        public string currentVersion;
        [SerializeField]
        public string versionUrl;
        [SerializeField]
        public string patchesUrl;
        [SerializeField]
        public string gameName;
        [SerializeField]
        public string formatPatchName;
        [SerializeField]
        public bool directUpdate;
        [SerializeField]
        public int indexStartScene;
    }
}
