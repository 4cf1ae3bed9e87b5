// Stand-in for Risk of Rain 2's own library (RoR2): only what the plugin and the example call, with no game behind it.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Rendering;

namespace RoR2
{
    public enum BodyIndex
    {
        None = -1
    }

    public class ResourceAvailability
    {
        private Action onAvailable;
        private bool available;

        public void CallWhenAvailable(Action callback)
        {
            if (available)
            {
                callback();
            }
            else
            {
                onAvailable += callback;
            }
        }

        public void MakeAvailable()
        {
            available = true;
            Action callbacks = onAvailable;
            onAvailable = null;
            callbacks?.Invoke();
        }
    }

    public static class BodyCatalog
    {
        public static readonly ResourceAvailability availability = new ResourceAvailability();
        public static SkinDef[][] skins = Array.Empty<SkinDef[]>();
        private static GameObject[] bodyPrefabs = Array.Empty<GameObject>();

        public static void SetBodyPrefabs(GameObject[] newBodyPrefabs)
        {
            bodyPrefabs = newBodyPrefabs;
            skins = new SkinDef[bodyPrefabs.Length][];
            for (int i = 0; i < bodyPrefabs.Length; i++)
            {
                ModelLocator locator = bodyPrefabs[i].GetComponent<ModelLocator>();
                ModelSkinController skinController = locator ? locator.modelTransform.GetComponent<ModelSkinController>() : null;
                skins[i] = skinController ? skinController.skins : Array.Empty<SkinDef>();
            }
        }

        public static GameObject FindBodyPrefab(string bodyName)
        {
            return Array.Find(bodyPrefabs, body => body.name == bodyName);
        }

        public static BodyIndex FindBodyIndex(GameObject bodyPrefab)
        {
            return (BodyIndex)Array.IndexOf(bodyPrefabs, bodyPrefab);
        }
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;
    }

    public class CharacterModel : MonoBehaviour
    {
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
        }
    }

    public class UnlockableDef : ScriptableObject
    {
    }

    public class SkinDef : ScriptableObject
    {
        public Sprite icon;
        public string nameToken;
        public GameObject rootObject;
        public SkinDef[] baseSkins;
        public UnlockableDef unlockableDef;
        public GameObjectActivation[] gameObjectActivations;
        public CharacterModel.RendererInfo[] rendererInfos;
        public MeshReplacement[] meshReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;
        private Transform bakedRoot;

        // The game bakes the skin from its root object here, so a skin made before rootObject is set throws.
        private void Awake()
        {
            bakedRoot = rootObject.transform;
        }

        public struct GameObjectActivation
        {
            public GameObject gameObject;
            public bool shouldActivate;
        }

        public struct MeshReplacement
        {
            public Renderer renderer;
            public Mesh mesh;
        }

        /// <summary>
        /// MinionSkinReplacement and ProjectileGhostReplacement are empty in this stub, unlike
        /// RoR2, where they pair a minion body with its skin and a projectile with its replacement
        /// ghost.
        /// </summary>
        public struct MinionSkinReplacement
        {
        }

        public struct ProjectileGhostReplacement
        {
        }
    }

    public class Language
    {
        private readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        // The game reads the language's files here; the stand-in has none to read.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadStrings()
        {
        }

        public void SetStringByToken(string token, string localizedString)
        {
            strings[token] = localizedString;
        }

        public string GetString(string token)
        {
            return strings.TryGetValue(token, out string localizedString) ? localizedString : token;
        }
    }
}
