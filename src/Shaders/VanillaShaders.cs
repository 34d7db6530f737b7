using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using UnityEngine;

// Reference HarmonyX from game
using GameHarmony = global::HarmonyLib.Harmony;

namespace WelveNor.Shaders
{
    /// <summary>
    /// Shader utilities for custom prefabs.
    ///
    /// FEATURES:
    /// - Fixes shader assignments on custom prefabs (pink/missing shader fix)
    /// - Whitelist system (only fixes registered prefabs or prefabs from registered bundles)
    /// - Shader dump utility (debug, outputs to BepInEx/config folder)
    /// - Shader search and cache rebuild helpers
    /// - Log filtering (suppresses "Failed to find expected binary shader data" warnings)
    /// - Auto-detects prefabs from registered AssetBundles
    ///
    /// HOW IT WORKS:
    ///
    /// Unity doesn't serialize shaders into AssetBundles. When Unity loads an AssetBundle,
    /// it tries to find shader data that doesn't exist, falling back to "hidden/InternalErrorShader"
    /// (which is the pink shader). This pass scans all game objects and replaces missing shaders
    /// with equivalent shaders from the game's already-loaded shader pool.
    /// </summary>
    public static class VanillaShaders
    {
        /// <summary>
        /// Registered prefab names that should be processed.
        /// </summary>
        private static readonly HashSet<string> s_registeredPrefabs = new HashSet<string>();

        /// <summary>
        /// Registered asset bundle names that should be processed.
        /// Any prefab loaded from these bundles will be auto-fixed.
        /// </summary>
        private static readonly HashSet<string> s_registeredBundles = new HashSet<string>();

        /// <summary>
        /// Custom shader name mappings.
        /// Maps custom shader names to vanilla shader names for replacement.
        /// </summary>
        private static readonly Dictionary<string, string> s_shaderNameMapping = new Dictionary<string, string>();

        // Shader pool - contains all Shader objects the game has loaded
        private static readonly Dictionary<string, Shader> s_shaderCache = new Dictionary<string, Shader>();
        /// <summary>
        /// Game materials by name, used to swap a whole material. Working materials win over stubs
        /// with the same name.
        /// </summary>
        private static readonly Dictionary<string, Material> s_materialCache = new Dictionary<string, Material>();
        /// <summary>
        /// Instance ids visited in the current FixShaders pass. The set is cleared at the start of
        /// each pass, and it lets reference cycles between prefabs end.
        /// </summary>
        private static HashSet<int> s_processedObjects = new HashSet<int>();
        private static bool s_logFilterInitialized;
        private static bool s_patchInitialized;
        private static bool s_cacheBuilt;
        private static int s_totalFixed;

        #region Public API

        /// <summary>
        /// Register an AssetBundle name. Any prefab loaded from this bundle will be auto-fixed.
        /// </summary>
        /// <param name="bundleName">The name of the AssetBundle</param>
        public static void RegisterAssetBundle(string bundleName)
        {
            // HashSet uses the default ordinal, case-sensitive comparer. Registering the same name
            // twice has no effect.
            s_registeredBundles.Add(bundleName);
        }

        /// <summary>
        /// Register a prefab name that should have its shaders fixed.
        /// </summary>
        /// <param name="prefabName">The exact name of the prefab (case-sensitive)</param>
        public static void RegisterPrefab(string prefabName)
        {
            s_registeredPrefabs.Add(prefabName);
        }

        /// <summary>
        /// Register a custom shader name mapping.
        /// Use when a prefab references a shader by a custom name that doesn't exist at runtime.
        /// </summary>
        /// <param name="customShaderName">The shader name the prefab references (e.g., "MyMod/CustomHair")</param>
        /// <param name="vanillaShaderName">The vanilla shader to use instead (e.g., "Valheim/Hair")</param>
        public static void RegisterShaderMapping(string customShaderName, string vanillaShaderName)
        {
            // A later mapping for the same custom name replaces the earlier one.
            s_shaderNameMapping[customShaderName] = vanillaShaderName;
        }

        /// <summary>
        /// Register multiple shader name mappings at once.
        /// </summary>
        public static void RegisterShaderMappings(Dictionary<string, string> mappings)
        {
            foreach (var kvp in mappings)
                s_shaderNameMapping[kvp.Key] = kvp.Value;
        }

        /// <summary>
        /// Check if a prefab is registered
        /// </summary>
        public static bool IsRegistered(string prefabName)
        {
            return s_registeredPrefabs.Contains(prefabName);
        }

        /// <summary>
        /// Initialize log filtering to suppress shader binary data warnings.
        /// This patches UnityLogSource to filter out known spam messages,
        /// and patches ZNetView.Awake to auto-fix registered prefabs.
        /// </summary>
        public static void InitLogFilter()
        {
            // The flag is set before patching, so repeat calls never patch twice, even if a patch
            // below fails.
            if (s_logFilterInitialized) return;
            s_logFilterInitialized = true;

            GameHarmony harmony = new("WelveNor.VanillaShaders.LogFilter");

            // Patch BepInEx's UnityLogSource to filter messages
            Type logSourceType = Type.GetType("BepInEx.Logging.UnityLogSource, BepInEx");
            if (logSourceType != null)
            {
                MethodInfo method = logSourceType.GetMethod("OnUnityLogMessageReceived",
                    BindingFlags.Static | BindingFlags.NonPublic);

                if (method != null)
                {
                    harmony.Patch(method, new HarmonyMethod(typeof(VanillaShaders), nameof(FilterUnityLogMessage)));
                }
            }

            // Also patch ZNetView.Awake to auto-fix registered prefabs
            if (!s_patchInitialized)
            {
                s_patchInitialized = true;
                MethodInfo awakeMethod = typeof(ZNetView).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic);
                if (awakeMethod != null)
                {
                    harmony.Patch(awakeMethod, postfix: new HarmonyMethod(typeof(VanillaShaders), nameof(OnZNetViewAwake)));
                }
            }
        }

        /// <summary>
        /// Harmony postfix for ZNetView.Awake - auto-fixes shaders on registered prefabs.
        /// </summary>
        private static void OnZNetViewAwake(ZNetView __instance)
        {
            if (__instance == null) return;

            string prefabName = global::Utils.GetPrefabName(__instance.gameObject);

            // Registered names are checked first, because the bundle check scans every loaded
            // bundle.
            if (s_registeredPrefabs.Contains(prefabName) ||
                IsPrefabFromRegisteredBundle(prefabName))
            {
                FixShaders(__instance.gameObject);
            }
        }

        /// <summary>
        /// Check if a prefab was loaded from a registered AssetBundle
        /// </summary>
        private static bool IsPrefabFromRegisteredBundle(string prefabName)
        {
            // Check all loaded AssetBundles for this prefab
            foreach (string bundleName in s_registeredBundles)
            {
                // Loaded bundles are listed again for each registered bundle name.
                AssetBundle bundle = AssetBundle.GetAllLoadedAssetBundles()
                    .FirstOrDefault(b => b.name == bundleName);

                // A positive result is cached in s_registeredPrefabs. A negative one is not, so an
                // unmatched prefab repeats this scan on every Awake.
                if (bundle != null && bundle.Contains(prefabName))
                {
                    // Cache this result - if this prefab came from our bundle, it will again
                    s_registeredPrefabs.Add(prefabName);
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Log Filtering

        /// <summary>
        /// Harmony prefix for UnityLogSource.OnUnityLogMessageReceived.
        /// Returns false to skip logging known spam messages.
        /// </summary>
        private static bool FilterUnityLogMessage(string message)
        {
            // As a Harmony prefix, returning false skips the original method, so this message
            // never reaches the BepInEx log.
            if (message != null && message.Contains("Failed to find expected binary shader data"))
            {
                return false; // Skip logging this message
            }
            return true; // Continue with normal logging
        }

        #endregion

        #region Shader Cache Building

        /// <summary>
        /// Build the shader cache by scanning all game assets.
        /// Separates working shaders from stubbed shaders to ensure stubs never win.
        /// </summary>
        private static void BuildShaderCache()
        {
            // The cache is built once. Shaders or materials loaded later are not seen until
            // RebuildCache.
            if (s_cacheBuilt) return;

            // Collect ALL shaders
            Shader[] allShaders = Resources.FindObjectsOfTypeAll<Shader>();
            Dictionary<string, Shader> stubbedShaders = new();

            // First pass: cache working shaders only (isSupported=true and passCount>0)
            // Stubs often have name set but don't work - we want the real shader
            foreach (Shader shader in allShaders)
            {
                if (shader == null || string.IsNullOrEmpty(shader.name)) continue;

                // A shader is "working" when it is supported here and has at least one pass.
                // Anything else is a stub.
                bool isWorking = shader.isSupported && shader.passCount > 0;

                // Working shaders always overwrite. Among duplicates, the last working one found
                // wins.
                if (isWorking)
                {
                    // Working shader - store directly
                    s_shaderCache[shader.name] = shader;
                }
                else
                {
                    // Stubbed shader - only use if we have nothing else
                    if (!s_shaderCache.ContainsKey(shader.name))
                    {
                        stubbedShaders[shader.name] = shader;
                    }
                }
            }

            // Fill in stubs only for names we don't already have
            foreach (var kvp in stubbedShaders)
            {
                if (!s_shaderCache.ContainsKey(kvp.Key))
                {
                    s_shaderCache[kvp.Key] = kvp.Value;
                }
            }

            // Also cache loaded game materials by name so whole materials can be swapped
            Material[] allMaterials = Resources.FindObjectsOfTypeAll<Material>();
            Dictionary<string, Material> stubbedMaterials = new();

            foreach (Material material in allMaterials)
            {
                if (material == null || string.IsNullOrEmpty(material.name)) continue;

                // Skip instanced materials (they have an "(Instance)" suffix)
                if (material.name.Contains("(Instance)")) continue;

                Shader shader = material.shader;
                if (shader == null) continue;

                bool isWorking = shader.isSupported && shader.passCount > 0;

                if (isWorking)
                {
                    // Store material by its name - when we find a stubbed material,
                    // we can look up the working version by name
                    s_materialCache[material.name] = material;
                }
                else
                {
                    if (!s_materialCache.ContainsKey(material.name))
                    {
                        stubbedMaterials[material.name] = material;
                    }
                }
            }

            // Fill in stubbed materials only for names we don't already have
            foreach (var kvp in stubbedMaterials)
            {
                if (!s_materialCache.ContainsKey(kvp.Key))
                {
                    s_materialCache[kvp.Key] = kvp.Value;
                }
            }

            s_cacheBuilt = true;
        }

        /// <summary>
        /// Process a GameObject and all its children, replacing missing shaders.
        /// </summary>
        public static void FixShaders(GameObject gameObject)
        {
            if (gameObject == null) return;

            BuildShaderCache();

            // The visited set and counter are per call, so each FixShaders call walks the whole
            // tree again.
            s_processedObjects.Clear();
            s_totalFixed = 0;

            FixShadersRecursive(gameObject, 0);
        }

        private static void FixShadersRecursive(GameObject gameObject, int depth)
        {
            // Depth counts reference hops from the root object. Anything more than 10 hops away is
            // left as is.
            if (gameObject == null || depth > 10) return;

            int instanceId = gameObject.GetInstanceID();
            if (s_processedObjects.Contains(instanceId)) return;
            s_processedObjects.Add(instanceId);

            // First, fix Renderers on this GameObject AND all its children
            // This is important for cloned prefabs where renderers might be one level deep
            FixRenderersOnObject(gameObject);

            // Then, deep scan all Components for fields referencing other GameObjects
            Component[] components = gameObject.GetComponentsInChildren<Component>(true);
            foreach (var component in components)
            {
                if (component == null) continue;
                FindAndFixReferences(component, depth);
            }
        }

        private static void FindAndFixReferences(Component component, int depth)
        {
            if (component == null) return;

            Type type = component.GetType();

            // This call does not return private fields declared on base classes, so references
            // held only there are not followed.
            FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            foreach (var field in fields)
            {
                try
                {
                    // Any exception while reading or following a field is swallowed, so one bad
                    // field does not stop the rest.
                    object value = field.GetValue(component);
                    if (value == null) continue;

                    // Case 1: Direct GameObject reference
                    if (value is GameObject referencedObject) FixShadersRecursive(referencedObject, depth + 1);

                    // Case 2: Material reference
                    else if (value is Material material) FixMaterial(material);

                    // Case 3: GameObject array
                    else if (value is GameObject[] gameObjectArray)
                    {
                        foreach (var go in gameObjectArray) FixShadersRecursive(go, depth + 1);
                    }

                    // Case 4: Material array
                    else if (value is Material[] materialArray)
                    {
                        foreach (var mat in materialArray) FixMaterial(mat);
                    }

                    // Case 5: EffectList - special handling for particle/effect references
                    else if (value is EffectList effectList)
                    {
                        FixEffectList(effectList, depth);
                    }

                    // Case 6: List or array whose items have an m_prefab GameObject field
                    else if (value is System.Collections.IList list && list.Count > 0)
                    {
                        foreach (var item in list)
                        {
                            if (item == null) continue;
                            // Check if item has m_prefab field
                            Type itemType = item.GetType();
                            // Only a public instance field named m_prefab is found.
                            var prefabField = itemType.GetField("m_prefab");
                            if (prefabField != null)
                            {
                                var prefabValue = prefabField.GetValue(item) as GameObject;
                                if (prefabValue != null) FixShadersRecursive(prefabValue, depth + 1);
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Fix shaders in EffectList m_effectPrefabs array.
        /// EffectList contains EffectData entries with m_prefab GameObject references.
        /// </summary>
        private static void FixEffectList(EffectList effectList, int depth)
        {
            if (effectList?.m_effectPrefabs == null) return;

            foreach (EffectList.EffectData effectData in effectList.m_effectPrefabs)
            {
                if (effectData?.m_prefab != null) FixShadersRecursive(effectData.m_prefab, depth + 1);
            }
        }

        private static void FixRenderersOnObject(GameObject gameObject)
        {
            Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(true);

            foreach (var renderer in renderers)
            {
                if (renderer == null) continue;

                // sharedMaterials hands back an array copy. Changes take effect only when it is
                // assigned back, which is done only if a slot was replaced.
                Material[] mats = renderer.sharedMaterials;
                bool replaced = false;

                for (int i = 0; i < mats.Length; i++)
                {
                    // A non-null result is a game material with the same name. Otherwise the
                    // shader may already have been patched in place, and the slot keeps its
                    // material.
                    Material replacement = GetReplacementMaterial(mats[i]);
                    if (replacement != null)
                    {
                        mats[i] = replacement;
                        replaced = true;
                    }
                }

                if (replaced) renderer.sharedMaterials = mats;
            }
        }

        /// <summary>
        /// Check if a material's shader is invalid and find a replacement.
        /// </summary>
        private static Material GetReplacementMaterial(Material material)
        {
            if (material == null || material.shader == null) return null;

            string materialName = material.name;

            // If a game material with the same name is cached, use it instead
            if (s_materialCache.TryGetValue(materialName, out Material cachedMaterial))
            {
                // The same instance is this material itself (the game has none of its name), so its
                // shader is fixed by name below.
                if (material.GetInstanceID() != cachedMaterial.GetInstanceID())
                {
                    s_totalFixed++;
                    return cachedMaterial;
                }
            }

            // Material not in cache - find by shader name as fallback
            string shaderName = material.shader.name;
            string lookupName = shaderName;

            // Check for custom shader name mapping
            if (s_shaderNameMapping.TryGetValue(shaderName, out string mappedName)) lookupName = mappedName;

            if (!s_shaderCache.TryGetValue(lookupName, out Shader replacementShader)) return null;

            // A different instance with the same name is the usual case. The bundle's copy is
            // replaced by the game's loaded shader of that name.
            if (material.shader.GetInstanceID() == replacementShader.GetInstanceID()) return null;

            // This edits the material asset itself, so every renderer sharing it is affected. Null
            // is returned so the caller keeps the same material.
            material.shader = replacementShader;
            s_totalFixed++;

            return null;
        }

        /// <summary>
        /// Replace the shader on a material with a working version if available.
        /// </summary>
        private static bool FixMaterial(Material material)
        {
            // Only the shader is swapped here. Material references held in component fields are
            // not replaced by the cached game material.
            if (material == null || material.shader == null) return false;

            string shaderName = material.shader.name;
            string lookupName = shaderName;

            if (s_shaderNameMapping.TryGetValue(shaderName, out string mappedName)) lookupName = mappedName;

            if (!s_shaderCache.TryGetValue(lookupName, out Shader replacementShader)) return false;

            if (material.shader.GetInstanceID() == replacementShader.GetInstanceID()) return false;

            material.shader = replacementShader;
            s_totalFixed++;
            return true;
        }

        #endregion

        #region Utility Functions

        /// <summary>
        /// Force rebuild of the shader cache.
        /// </summary>
        public static void RebuildCache()
        {
            // Registrations and shader mappings are kept. Only the caches are rebuilt.
            s_shaderCache.Clear();
            s_materialCache.Clear();
            s_cacheBuilt = false;
            BuildShaderCache();
        }

        /// <summary>
        /// Dump all cached shaders to a text file.
        /// </summary>
        /// <param name="filePath">Full path to output file. Defaults to BepInEx/config/VanillaShaders_Dump.txt</param>
        public static void DumpAllShaders(string filePath = null)
        {
            BuildShaderCache();

            if (string.IsNullOrEmpty(filePath)) filePath = Path.Combine(BepInEx.Paths.ConfigPath, "VanillaShaders_Dump.txt");

            List<string> lines = new();
            lines.Add($"Valheim Shader Dump - {DateTime.Now}");
            lines.Add($"Total shaders: {s_shaderCache.Count}");
            lines.Add(new string('=', 80));
            lines.Add("");

            var grouped = s_shaderCache
                .OrderBy(kvp => kvp.Key)
                .GroupBy(kvp =>
                {
                    // The category is the text before the first '/'. For example,
                    // "Custom/Creature" goes under "Custom". Names without a '/', or starting with
                    // one, go under "(No Category)".
                    int slashIndex = kvp.Key.IndexOf('/');
                    return slashIndex > 0 ? kvp.Key.Substring(0, slashIndex) : "(No Category)";
                });

            foreach (var group in grouped)
            {
                lines.Add($"=== {group.Key} ===");
                foreach (var kvp in group)
                {
                    var shader = kvp.Value;
                    // Status is recomputed at dump time from the cached shader.
                    string status = (shader.isSupported && shader.passCount > 0) ? "OK" : "STUB";
                    lines.Add($"  [{status}] {kvp.Key} (passes={shader.passCount})");
                }
                lines.Add("");
            }

            // An existing file at the path is overwritten.
            File.WriteAllLines(filePath, lines);
        }

        /// <summary>
        /// Search for shaders by name.
        /// </summary>
        public static List<string> SearchShaders(string searchTerm)
        {
            BuildShaderCache();

            // A case-insensitive substring match over cached shader names only.
            return s_shaderCache.Keys
                .Where(name => name.IndexOf(searchTerm, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(name => name)
                .ToList();
        }

        #endregion

        #region Public Helpers

        /// <summary>
        /// Fix shaders on an instantiated prefab. Call this after Instantiate().
        /// Automatically builds shader cache if needed.
        /// </summary>
        public static void FixShadersOnInstantiate(GameObject instance)
        {
            if (instance == null) return;

            // Build cache if not already done
            BuildShaderCache();

            // Fix renderers directly (fastest path)
            FixRenderersOnObject(instance);
        }

        /// <summary>
        /// Fix shaders on an instantiated prefab ONLY if it's registered.
        /// This is the safer version that won't fix unregistered objects.
        /// </summary>
        public static void FixShadersOnInstantiateIfRegistered(GameObject instance)
        {
            if (instance == null) return;

            // Removes the "(Clone)" suffix Unity adds on Instantiate. For example, "Troll(Clone)"
            // becomes "Troll"; any other suffix stays.
            string prefabName = instance.name.Replace("(Clone)", "").Trim();
            if (!s_registeredPrefabs.Contains(prefabName) && !IsPrefabFromRegisteredBundle(prefabName))
            {
                return;
            }

            BuildShaderCache();
            FixRenderersOnObject(instance);
        }

        #endregion
    }
}
