/*
 * Sends the audio of selected creature and NPC prefabs, and of named sound-effect objects, through
 * the mixer group used by a vanilla effect prefab. The mixer is found lazily once the network
 * scene exists and is then cached; each routing call retries that lookup until it succeeds.
 * Objects are routed when a ZNetView or Character wakes, by finding a listed prefab among the
 * object and its ancestors. They are also routed just before any AudioSource plays, by finding the
 * nearest listed sound-effect object above it. Instance IDs of routed objects are remembered so
 * each object is processed at most once.
 */
using HarmonyLib;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace WelveNor.Patches
{
    public static class ValheimAudioRouter
    {
        /// <summary>
        /// Root object names whose whole hierarchy is routed; they are matched after CleanName
        /// removes "(Clone)", ignoring case.
        /// </summary>
        private static readonly HashSet<string> TargetPrefabs =
            new HashSet<string>(System.StringComparer.OrdinalIgnoreCase)
            {
                "NPC_Toski_Selririo",

                "Bear_Snow_Adult_Selririo",
                "Bear_Snow_Adult_Selririo2",
                "Bear_Snow_Adult_Selririo3"
            };

        /// <summary>
        /// Names of sound-effect objects routed on their own. They are matched the same way against
        /// the object itself or, at playback, against its nearest matching ancestor.
        /// </summary>
        private static readonly HashSet<string> TargetSfxNames =
            new HashSet<string>(System.StringComparer.OrdinalIgnoreCase)
            {
                "sfx_gjall_love_Toski_Selririo",
                "sfx_gjall_idle_shiver",
                "sfx_fire_loop",
                "sfx_build_hammer_default",
                "sfx_flap_glider_Selririo",
                "sfx_gliding_glider_Selririo",
                "sfx_pickaxe_hit",
                "sfx_leech_hit",
                "sfx_bear_claw_attack",
                "sfx_bear_claw_attack slash",
                "sfx_fenring_claw_hit",
                "sfx_toskihellocamp_selririo",
                "sfx_toski_talk_Hello",
                "sfx_toski_talk_Bye",
                "sfx_toski_talk_Buy",
                "sfx_pickupbear_Selririo",
                "sfx_loxcalfpettoski_Selririo",
                "sfx_lox_breath_toski_Selririo",
                "sfx_gjall_love_Toski_Selririo",
                "sfx_boar_love_Toski_Selririo",
                "sfx_footstep",
                "sfx_lox_attack_bite",
                "sfx_troll_footstep",
                "sfx_troll_hit",
                "sfx_troll_death",
                "fx_death_toski_creatures",
                "sfx_troll_alerted",
                "sfx_troll_attack_hit",
                "sfx_troll_rock_destroyed",
                "sfx_troll_attacking",
                "sfx_troll_idle",
                "sfx_seeker_brute_footstep",
                "fx_land_water",
                "fx_lox_footstep",
                "sfx_wolf_attack_hit",
            };

        /// <summary>
        /// Null until Initialize succeeds; once set, later Initialize calls return true at once.
        /// </summary>
        private static AudioMixerGroup _effectsMixer;
        /// <summary>
        /// Instance IDs already routed by RoutePrefab or RouteSfx; this class adds IDs and never
        /// removes them.
        /// </summary>
        private static readonly HashSet<int> FixedObjects = new HashSet<int>();

        public static bool Initialize()
        {
            if (_effectsMixer != null)
                return true;

            // Before the scene exists this returns false without logging, so early calls simply
            // retry later.
            if (ZNetScene.instance == null)
                return false;

            // The mixer group is borrowed from the first AudioSource, including inactive ones,
            // under the vanilla sfx_knife_swing prefab.
            GameObject sample = ZNetScene.instance.GetPrefab("sfx_knife_swing");
            if (sample == null)
            {
                Debug.LogWarning("[WelveNor][AudioRouter] Could not find vanilla sfx_knife_swing.");
                return false;
            }

            AudioSource source = sample.GetComponentInChildren<AudioSource>(true);
            if (source == null)
            {
                Debug.LogWarning("[WelveNor][AudioRouter] sfx_knife_swing has no AudioSource.");
                return false;
            }

            if (source.outputAudioMixerGroup == null)
            {
                Debug.LogWarning("[WelveNor][AudioRouter] sfx_knife_swing has no AudioMixerGroup.");
                return false;
            }

            _effectsMixer = source.outputAudioMixerGroup;
            Debug.Log("[WelveNor][AudioRouter] Using Valheim mixer: " + _effectsMixer.name);
            return true;
        }

        private static string CleanName(string objectName)
        {
            if (string.IsNullOrEmpty(objectName)) return string.Empty;
            // "Bear_Snow_Adult_Selririo(Clone)" becomes "Bear_Snow_Adult_Selririo".
            return objectName.Replace("(Clone)", "").Trim();
        }

        private static bool IsTargetPrefabName(string objectName)
        {
            return TargetPrefabs.Contains(CleanName(objectName));
        }

        private static bool IsTargetSfxName(string objectName)
        {
            return TargetSfxNames.Contains(CleanName(objectName));
        }

        public static void RoutePrefab(GameObject root)
        {
            if (root == null) return;
            if (!Initialize()) return;

            // GetInstanceID is unique per live object, so this check keeps a root from being
            // processed twice even when both Awake hooks reach it.
            int id = root.GetInstanceID();
            if (FixedObjects.Contains(id))
                return;

            // Includes inactive children, so sources that are enabled later already point at the
            // mixer.
            AudioSource[] sources = root.GetComponentsInChildren<AudioSource>(true);
            foreach (AudioSource src in sources)
            {
                if (src == null)
                    continue;

                // Deliberately do NOT touch src.spatialBlend here.
                // Keep vanilla spatialBlend so enemy sounds stay world-positioned
                // and only originate from the creature, not the player.
                src.outputAudioMixerGroup = _effectsMixer;
            }

            FixedObjects.Add(id);
        }

        public static void RouteSfx(GameObject obj)
        {
            if (obj == null) return;
            // The name test comes before Initialize, so unrelated objects never trigger the mixer
            // lookup.
            if (!IsTargetSfxName(obj.name)) return;
            if (!Initialize()) return;

            int id = obj.GetInstanceID();
            if (FixedObjects.Contains(id))
                return;

            AudioSource[] sources = obj.GetComponentsInChildren<AudioSource>(true);
            foreach (AudioSource src in sources)
            {
                if (src == null)
                    continue;

                // Keep vanilla spatial behavior for creature sounds.
                src.outputAudioMixerGroup = _effectsMixer;
            }

            FixedObjects.Add(id);
        }

        public static GameObject FindTargetRoot(GameObject obj)
        {
            if (obj == null) return null;

            // Checks the object itself first, then each parent, and returns the nearest listed
            // root or null.
            Transform cur = obj.transform;
            while (cur != null)
            {
                if (IsTargetPrefabName(cur.name))
                    return cur.gameObject;

                cur = cur.parent;
            }

            return null;
        }

        public static void RouteAudioSource(AudioSource source)
        {
            if (source == null) return;

            // Example: a source on a child of "sfx_troll_hit(Clone)" walks up to that object, and
            // RouteSfx then routes every source beneath it.
            Transform cur = source.transform;
            while (cur != null)
            {
                if (IsTargetSfxName(cur.name))
                {
                    RouteSfx(cur.gameObject);
                    return;
                }

                cur = cur.parent;
            }
        }
    }

    /// <summary>
    /// Tries the mixer lookup as soon as the scene has woken; the result is ignored because routing
    /// calls retry on their own.
    /// </summary>
    [HarmonyPatch(typeof(ZNetScene), "Awake")]
    public static class ValheimAudioRouter_ZNetScene_Awake
    {
        private static void Postfix()
        {
            ValheimAudioRouter.Initialize();
        }
    }

    [HarmonyPatch(typeof(ZNetView), "Awake")]
    public static class ValheimAudioRouter_ZNetView_Awake
    {
        private static void Postfix(ZNetView __instance)
        {
            if (__instance == null) return;

            GameObject go = __instance.gameObject;

            // Each networked object is tested both as a named sound effect and as part of a listed
            // prefab.
            ValheimAudioRouter.RouteSfx(go);

            GameObject root = ValheimAudioRouter.FindTargetRoot(go);
            if (root != null)
            {
                ValheimAudioRouter.RoutePrefab(root);
            }
        }
    }

    [HarmonyPatch(typeof(Character), "Awake")]
    public static class ValheimAudioRouter_Character_Awake
    {
        private static void Postfix(Character __instance)
        {
            if (__instance == null) return;

            GameObject root = ValheimAudioRouter.FindTargetRoot(__instance.gameObject);
            if (root == null) return;

            ValheimAudioRouter.RoutePrefab(root);
        }
    }

    /// <summary>
    /// The empty type array selects the parameterless Play overload; routing runs before the clip
    /// starts, so a listed sound uses the mixer even on its first play.
    /// </summary>
    [HarmonyPatch(typeof(AudioSource), "Play", new System.Type[] { })]
    public static class ValheimAudioRouter_AudioSource_Play
    {
        private static void Prefix(AudioSource __instance)
        {
            if (__instance == null) return;
            ValheimAudioRouter.RouteAudioSource(__instance);
        }
    }

    /// <summary>
    /// The same prefix for the one-argument PlayOneShot overload.
    /// </summary>
    [HarmonyPatch(typeof(AudioSource), "PlayOneShot", new System.Type[] { typeof(AudioClip) })]
    public static class ValheimAudioRouter_AudioSource_PlayOneShot_1
    {
        private static void Prefix(AudioSource __instance)
        {
            if (__instance == null) return;
            ValheimAudioRouter.RouteAudioSource(__instance);
        }
    }

    /// <summary>
    /// The same prefix for the PlayOneShot overload that also takes a volume scale.
    /// </summary>
    [HarmonyPatch(typeof(AudioSource), "PlayOneShot", new System.Type[] { typeof(AudioClip), typeof(float) })]
    public static class ValheimAudioRouter_AudioSource_PlayOneShot_2
    {
        private static void Prefix(AudioSource __instance)
        {
            if (__instance == null) return;
            ValheimAudioRouter.RouteAudioSource(__instance);
        }
    }
}
