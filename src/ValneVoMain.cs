/*
 * BepInEx entry point that requires two R2API modules, stores the plugin instance and info in
 * static properties, and creates the content provider, which registers itself with the game's
 * content manager. The static log helpers forward to the instance's logger, so they only work
 * after Awake has set instance.
 */
using BepInEx;
using System.IO;
using UnityEngine;
using RoR2;

namespace ValneVo
{
    [BepInDependency("com.bepis.r2api.recalculatestats", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.items", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin(GUID, MODNAME, VERSION)]
    public class ValneVoMain : BaseUnityPlugin
    {
        public const string GUID = "com.ObsaNor.ValneVo";
        public const string MODNAME = "Galvitec's Goofs & Gaffs";
        public const string VERSION = "0.0.1";

        public static PluginInfo pluginInfo { get; private set; }
        public static ValneVoMain instance { get; private set; }

        internal static AssetBundle assetBundle { get; private set; }
        internal static string assetBundleDir
        {
            get
            {
                // The bundle file is expected next to the plugin's DLL; this reads pluginInfo, so
                // the path is valid only after Awake has run.
                return Path.Combine(Path.GetDirectoryName(pluginInfo.Location), "JalviNor&GaffsAssets");
            }
        }

        private void Awake()
        {
            instance = this;
            // Set before the provider is created, because assetBundleDir depends on it during
            // content loading.
            pluginInfo = Info;

            //This line of code just initializes the ValneVoContent class, running the constructor for it
            new ValneVoContent();
        }

        internal static void LogFatal(object data) => instance.Logger.LogFatal(data);
        internal static void LogError(object data) => instance.Logger.LogError(data);
        internal static void LogWarning(object data) => instance.Logger.LogWarning(data);
        internal static void LogMessage(object data) => instance.Logger.LogMessage(data);
        internal static void LogInfo(object data) => instance.Logger.LogInfo(data);
        internal static void LogDebug(object data) => instance.Logger.LogDebug(data);
    }
}
