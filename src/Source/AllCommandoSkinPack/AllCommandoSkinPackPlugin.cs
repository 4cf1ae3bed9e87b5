/*
 * Adds eight extra skins to existing character bodies of the game, built from meshes, materials
 * and icons in an asset bundle embedded in the assembly. Start loads that bundle, puts the game's
 * standard shader on the bundled materials, hooks Language.LoadStrings so each skin's name token
 * gets a display name, and asks BodyCatalog to call BodyCatalogInit once it is available.
 * BodyCatalogInit swaps SkinDef.Awake for an empty hook, runs one builder per skin, then removes
 * the hook. Each builder finds a body prefab and its ModelSkinController, fills a new SkinDef by
 * renderer index, appends it to the controller's skins and writes that array back into
 * BodyCatalog.skins. A builder's failures are logged and do not stop the other builders.
 */
#pragma warning disable CS1591

using BepInEx;
using BepInEx.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using RoR2;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.AddressableAssets;
using MonoMod.RuntimeDetour.HookGen;

namespace AllCommandoSkinPack
{
    /// <summary>
    /// Registers the class with BepInEx under a GUID, display name and version; BepInEx creates
    /// this MonoBehaviour, which then receives Unity's Start call.
    /// </summary>
    [BepInPlugin("com.GARSALIX.AllCommandoSkinPack", "AllCommandoSkinPack", "1.5.0")]
    public class AllCommandoSkinPackPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Set at the top of Start; the static builders below have no instance of their own and
        /// reach the plugin's logger only through this property.
        /// </summary>
        internal static AllCommandoSkinPackPlugin Instance { get; private set; }
        /// <summary>
        /// Yields null while Instance is unset, so the LogWarning and LogError calls below rely on
        /// Start having run first; BodyCatalogInit is only registered after Instance is assigned.
        /// </summary>
        internal static ManualLogSource InstanceLogger => Instance?.Logger;
        /// <summary>
        /// Shared by every loader below: the shader swap and all eight skin builders read icons,
        /// meshes and materials from this one bundle by asset path.
        /// </summary>
        private static AssetBundle assetBundle;
        /// <summary>
        /// Unity calls this once on the plugin object; every later action of the plugin is wired up
        /// here.
        /// </summary>
        private void Start()
        {
            // Must come first, since InstanceLogger depends on it and the catalog callback
            // registered below logs through it.
            Instance = this;
            //Loading stream
            using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("AllCommandoSkinPack.gemoallcommandoskinpack"))
            {
                //Loading assets
                assetBundle = AssetBundle.LoadFromStream(manifestResourceStream);
            }
            // CallWhenAvailable defers BodyCatalogInit until the catalog is ready, because the
            // builders need FindBodyPrefab and FindBodyIndex to resolve bodies by name.
            BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);
            // Installs a MonoMod hook on Language.LoadStrings found by reflection; the delegate
            // shape Action<Action<Language>, Language> matches an instance method with no
            // arguments, where the first parameter is the original method and the second the
            // instance.
            HookEndpointManager.Add(typeof(Language).GetMethod("LoadStrings"), new Action<Action<Language>, Language>(LanguageLoadStrings));
            // Runs after both registrations; it only rewrites materials that are already in the
            // bundle and does not use the catalog.
            ReplaceShaders();
        }

        /// <summary>
        /// Collects each bundle material whose shader was replaced, in the order of the paths
        /// passed to LoadMaterialsWithReplacedShader; entries are only ever added.
        /// </summary>
        private static readonly List<Material> materialsWithRoRShader = new List<Material>();
        /// <summary>
        /// Names the five bundle materials that the skin builders use as default materials, and
        /// gives each of them the game's HGStandard shader.
        /// </summary>
        private static void ReplaceShaders()
        {
            
            // The first argument is an Addressables key for the game's shader; the rest fill the
            // params array of material paths inside the embedded bundle, written with forward
            // slashes like the material paths in the builders.
            LoadMaterialsWithReplacedShader("RoR2/Base/Shaders/HGStandard.shader",
                "Assets/CommonMat/CommandoMat.mat",
                "Assets/allCommandoSkins/HuntressSkin/huntScarfMat.mat",
                "Assets/allCommandoSkins/MercenarySkin/MSwordMat.mat",
                "Assets/allCommandoSkins/CommandoSkin/voidCommandMat.mat",
                "Assets/allCommandoSkins/ClassicCommando/ClassicMandoMat.mat");
        }
        /// <summary>
        /// Loads one shader and assigns it to each listed bundle material, adding each to
        /// materialsWithRoRShader. With no material paths the loop does nothing, though the shader
        /// is still loaded.
        /// </summary>
        private static void LoadMaterialsWithReplacedShader(string shaderPath, params string[] materialPaths)
        {
            // WaitForCompletion blocks until the Addressables load finishes, so the shader is
            // ready before the loop; this single load is shared by every material in the call.
            Shader rorShader = Addressables.LoadAssetAsync<Shader>(shaderPath).WaitForCompletion();
            foreach (string path in materialPaths)
            {
                Material material = assetBundle.LoadAsset<Material>(path);
                // Replaces the shader the material was saved with by the game shader loaded above.
                material.shader = rorShader;
                // Added only after the swap, so the list holds just materials that already carry
                // the game shader.
                materialsWithRoRShader.Add(material);
            }
        }
        /// <summary>
        /// Hook body for Language.LoadStrings: lets the game load its strings, then adds one
        /// display name per skin. The eight tokens here must stay identical to the nameToken
        /// strings the builders assign, since that token is the only link between a skin and its
        /// name.
        /// </summary>
        private static void LanguageLoadStrings(Action<Language> orig, Language self)
        {
            // Calling orig first makes these SetStringByToken calls come after whatever the game's
            // own loading does for this language.
            orig(self);
            // No check is made on self, so every language that goes through LoadStrings gets these
            // same English names.
            self.SetStringByToken("GARSALIX_SKIN_HUNTRESSCOMMAND_NAME", "Commandress");
            self.SetStringByToken("GARSALIX_SKIN_ARTIFICERCOMMAND_NAME", "Commandificer");
            self.SetStringByToken("GARSALIX_SKIN_REXCOMMAND_NAME", "Command-EX");
            self.SetStringByToken("GARSALIX_SKIN_MERCCOMMAND_NAME", "Commandenary");
            self.SetStringByToken("GARSALIX_SKIN_LOADERCOMMAND_NAME", "Comloader");
            self.SetStringByToken("GARSALIX_SKIN_COMMANDOVIEND_NAME", "Voidmando");
            self.SetStringByToken("GARSALIX_SKIN_MULTCOMMAND_NAME", "CMD-O");
            self.SetStringByToken("GARSALIX_SKIN_CLASSICMAND_NAME", "Veteran");
        }
        /// <summary>
        /// Replacement body for SkinDef.Awake while BodyCatalogInit runs: it never calls orig, so
        /// the original Awake is skipped for every SkinDef that wakes in that window, including
        /// those made by ScriptableObject.CreateInstance in the builders.
        /// </summary>
        private static void Nothing(Action<SkinDef> orig, SkinDef self)
        {
        }
        /// <summary>
        /// Runs once the body catalog is available. The empty Awake hook brackets all eight
        /// builders so each new SkinDef is created without its Awake running while its fields are
        /// still unset; the call order below fixes where each skin lands in its body's skins array.
        /// </summary>
        private static void BodyCatalogInit()
        {
            // SkinDef.Awake is a non-public instance method, so reflection needs both binding
            // flags; the MethodInfo is kept for the matching Remove call at the end.
            var skinDefAwake = typeof(SkinDef).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic);
            // From here until the Remove call, any SkinDef that wakes runs Nothing instead of its
            // own Awake.
            HookEndpointManager.Add(skinDefAwake, new Action<Action<SkinDef>, SkinDef>(Nothing));
            // Each builder catches its own exceptions, so one failing skin neither stops the rest
            // nor skips the Remove call that uninstalls the Awake hook.
            AddHuntressBodyHuntressCommandSkin();
            AddMageBodyArtificerCommandSkin();
            AddTreebotBodyRexCommandSkin();
            AddMercBodyMercCommandSkin();
            AddLoaderBodyLoaderCommandSkin();
            // CommandoBody gets two skins: this one is appended first and classicMand after it, so
            // with N original Commando skins they take indices N and N+1.
            AddCommandoBodyCommandoViendSkin();
            AddToolbotBodyMultCommandSkin();
            AddCommandoBodyClassicMandSkin();
            // Removes the empty Awake hook, passing a new delegate over the same static method
            // Nothing; SkinDefs created after this point run their normal Awake.
            HookEndpointManager.Remove(skinDefAwake, new Action<Action<SkinDef>, SkinDef>(Nothing));
        }
        /// <summary>
        /// Builds the huntressCommand skin for HuntressBody: renderers 10 and 1 get new meshes with
        /// the shared CommandoMat, renderer 11 keeps its mesh but takes the scarf material, and the
        /// body's first existing skin is its base. The same lookup, fill and append sequence
        /// repeats in every builder below.
        /// </summary>
        private static void AddHuntressBodyHuntressCommandSkin()
        {
            string bodyName = "HuntressBody";
            string skinName = "huntressCommand";
            try
            {
                // If FindBodyPrefab yields nothing usable, Unity's bool conversion is false and
                // the builder logs a warning and stops before touching the catalog.
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                if (!bodyPrefab)
                {
                    // The warning names both skin and body so the failing builder can be told
                    // apart in the log.
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin because \"" + bodyName + "\" doesn't exist");
                    return;
                }
                // ModelLocator leads from the body prefab to its model hierarchy, where the skin
                // controller and the renderers are looked up.
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();

                if (!modelLocator)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelLocator\" component");
                    return;
                }
                // A null modelTransform makes this line throw; the general catch below then logs
                // it as a failure for this skin.
                GameObject model = modelLocator.modelTransform.gameObject;
                ModelSkinController skinController = model ? model.GetComponent<ModelSkinController>() : null;

                if (!skinController)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }
                // Passing true includes inactive renderers, so the numeric indices below also
                // count hidden parts and follow the model's hierarchy order. An index past the end
                // throws inside TryCatchThrow and is reported with that field's label.
                Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
                // Created while BodyCatalogInit's empty Awake hook is installed, so this
                // instance's own Awake does not run before its fields are filled below.
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

                // Each TryCatchThrow runs its lambda at once and tags any failure with the given
                // label; for example, a model with only 11 renderers makes renderers[11] throw,
                // which surfaces as a FieldException with the message Renderer Infos.
                TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\AllCommandoSkinPack\Icons\huntressCommandIcon.png"));
                // name, nameToken and rootObject are plain assignments outside TryCatchThrow;
                // nameToken is the key that LanguageLoadStrings fills in.
                skin.name = skinName;
                skin.nameToken = "GARSALIX_SKIN_HUNTRESSCOMMAND_NAME";
                skin.rootObject = model;
                // Uses the body's first skin as the base; with an empty skins array the index
                // throws and is reported under Base Skins.
                TryCatchThrow("Base Skins", () => skin.baseSkins = new SkinDef[]
                {
                    skinController.skins[0],
                });
                // Null leaves this skin with no unlockable attached.
                TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
                // Empty arrays rather than null are assigned to the lists this skin does not use,
                // here and for minion and projectile ghost replacements below.
                TryCatchThrow("Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                // Three renderer entries: renderers 10 and 1, which also get new meshes below, use
                // CommandoMat, while renderer 11 uses the scarf material on its original mesh.
                TryCatchThrow("Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo
                    {
                        // Each entry calls LoadAsset on its own, so CommandoMat is looked up once
                        // per entry; all three cast shadows and allow overlays.
                        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/CommonMat/CommandoMat.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[10]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/CommonMat/CommandoMat.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[1]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/allCommandoSkins/HuntressSkin/huntScarfMat.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[11]
                    }
                });
                // Each mesh entry names its renderer: HuntressMesh goes on renderer 10 and BowMesh
                // on renderer 1, the same two renderers that take CommandoMat above.
                TryCatchThrow("Mesh Replacements", () => skin.meshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\AllCommandoSkinPack\Meshes\HuntressMesh.mesh"),
                        renderer = renderers[10]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\AllCommandoSkinPack\Meshes\BowMesh.mesh"),
                        renderer = renderers[1]
                    }
                });
                // This skin swaps no minion skins and no projectile ghosts, so both lists stay
                // empty.
                TryCatchThrow("Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow("Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());

                //Adding the skin
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                // Array.Resize allocates a new array one element longer, copies the old entries
                // and stores it back in the controller's field through ref; for example 2 skins
                // become 3 and this skin fills index 2, the last slot.
                skinController.skins[skinController.skins.Length - 1] = skin;
                // Because Resize replaced the controller's array, the catalog's entry for this
                // body is pointed at the new one so both hold the list that includes this skin;
                // FindBodyIndex's result is cast to int to index BodyCatalog.skins.
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (FieldException e)
            {
                // A FieldException carries the label of the field being set as its message and the
                // underlying error as InnerException, so the log names the field first and then
                // the real exception.
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogWarning("Field causing issue: " + e.Message);
                InstanceLogger.LogError(e.InnerException);
            }
            catch (Exception e)
            {
                // Anything thrown outside a TryCatchThrow, such as from the model lookup or the
                // append, is logged whole; this catch must stay after the FieldException one,
                // since C# rejects a general catch placed before a more specific one.
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogError(e);
            }
        }
        
        /// <summary>
        /// Builds artificerCommand for MageBody. Besides the shared steps it lists one part for
        /// deactivation, the GameObject of renderer 6, and gives renderer 7 MageMesh with
        /// CommandoMat.
        /// </summary>
        private static void AddMageBodyArtificerCommandSkin()
        {
            string bodyName = "MageBody";
            string skinName = "artificerCommand";
            try
            {
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                if (!bodyPrefab)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin because \"" + bodyName + "\" doesn't exist");
                    return;
                }
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();

                if (!modelLocator)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelLocator\" component");
                    return;
                }
                GameObject model = modelLocator.modelTransform.gameObject;
                ModelSkinController skinController = model ? model.GetComponent<ModelSkinController>() : null;

                if (!skinController)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }
                Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

                TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\AllCommandoSkinPack\Icons\artificerCommandIcon.png"));
                skin.name = skinName;
                skin.nameToken = "GARSALIX_SKIN_ARTIFICERCOMMAND_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", () => skin.baseSkins = new SkinDef[]
                {
                    skinController.skins[0],
                });
                TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow("Game Object Activations", () => skin.gameObjectActivations = new SkinDef.GameObjectActivation[]
                {
                    new SkinDef.GameObjectActivation
                    {
                        // Targets the GameObject that holds renderer 6 and lists it with
                        // shouldActivate false; because inactive renderers were counted, index 6
                        // refers to the same renderer whether that object is currently shown or
                        // hidden.
                        gameObject = renderers[6].gameObject,
                        shouldActivate = false
                    }
                });
                // Only renderer 7 gets a material and a mesh from this skin; it is not one of the
                // deactivated parts.
                TryCatchThrow("Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/CommonMat/CommandoMat.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[7]
                    }
                });
                TryCatchThrow("Mesh Replacements", () => skin.meshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\AllCommandoSkinPack\Meshes\MageMesh.mesh"),
                        renderer = renderers[7]
                    }
                });
                TryCatchThrow("Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow("Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());

                //Adding the skin
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (FieldException e)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogWarning("Field causing issue: " + e.Message);
                InstanceLogger.LogError(e.InnerException);
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogError(e);
            }
        }
        
        /// <summary>
        /// Builds rexCommand for TreebotBody: renderers 2, 3 and 6 are listed for deactivation, and
        /// renderers 0 and 1 get the cockpitBase and mortarPlant meshes, both with CommandoMat.
        /// </summary>
        private static void AddTreebotBodyRexCommandSkin()
        {
            string bodyName = "TreebotBody";
            string skinName = "rexCommand";
            try
            {
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                if (!bodyPrefab)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin because \"" + bodyName + "\" doesn't exist");
                    return;
                }
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();

                if (!modelLocator)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelLocator\" component");
                    return;
                }
                GameObject model = modelLocator.modelTransform.gameObject;
                ModelSkinController skinController = model ? model.GetComponent<ModelSkinController>() : null;

                if (!skinController)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }
                Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

                TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\AllCommandoSkinPack\Icons\rexCommandIcon.png"));
                skin.name = skinName;
                skin.nameToken = "GARSALIX_SKIN_REXCOMMAND_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", () => skin.baseSkins = new SkinDef[]
                {
                    skinController.skins[0],
                });
                TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
                // Three entries, each with shouldActivate false; none of the indices 2, 3 and 6 is
                // among the remeshed renderers 0 and 1, so no part is both hidden and replaced.
                TryCatchThrow("Game Object Activations", () => skin.gameObjectActivations = new SkinDef.GameObjectActivation[]
                {
                    new SkinDef.GameObjectActivation
                    {
                        gameObject = renderers[2].gameObject,
                        shouldActivate = false
                    },
                    new SkinDef.GameObjectActivation
                    {
                        gameObject = renderers[3].gameObject,
                        shouldActivate = false
                    },
                    new SkinDef.GameObjectActivation
                    {
                        gameObject = renderers[6].gameObject,
                        shouldActivate = false
                    }
                });
                TryCatchThrow("Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/CommonMat/CommandoMat.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[0]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/CommonMat/CommandoMat.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[1]
                    }
                });
                // Entry order matches rendererInfos: cockpitBase goes to renderer 0 and
                // mortarPlant to renderer 1.
                TryCatchThrow("Mesh Replacements", () => skin.meshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\AllCommandoSkinPack\Meshes\cockpitBase.mesh"),
                        renderer = renderers[0]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\AllCommandoSkinPack\Meshes\mortarPlant.mesh"),
                        renderer = renderers[1]
                    }
                });
                TryCatchThrow("Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow("Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());

                //Adding the skin
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (FieldException e)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogWarning("Field causing issue: " + e.Message);
                InstanceLogger.LogError(e.InnerException);
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogError(e);
            }
        }
        
        /// <summary>
        /// Builds mercCommand for MercBody with no deactivations: renderer 3 gets MercMesh with
        /// CommandoMat, and renderer 4 gets MercSwordMesh with the sword material.
        /// </summary>
        private static void AddMercBodyMercCommandSkin()
        {
            string bodyName = "MercBody";
            string skinName = "mercCommand";
            try
            {
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                if (!bodyPrefab)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin because \"" + bodyName + "\" doesn't exist");
                    return;
                }
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();

                if (!modelLocator)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelLocator\" component");
                    return;
                }
                GameObject model = modelLocator.modelTransform.gameObject;
                ModelSkinController skinController = model ? model.GetComponent<ModelSkinController>() : null;

                if (!skinController)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }
                Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

                TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\AllCommandoSkinPack\Icons\mercCommandIcon.png"));
                skin.name = skinName;
                skin.nameToken = "GARSALIX_SKIN_MERCCOMMAND_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", () => skin.baseSkins = new SkinDef[]
                {
                    skinController.skins[0],
                });
                TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow("Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                // Two different materials are used here, CommandoMat and MSwordMat; both are in
                // the list that ReplaceShaders switches to the game shader.
                TryCatchThrow("Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/CommonMat/CommandoMat.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[3]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/allCommandoSkins/MercenarySkin/MSwordMat.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[4]
                    }
                });
                TryCatchThrow("Mesh Replacements", () => skin.meshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\AllCommandoSkinPack\Meshes\MercMesh.mesh"),
                        renderer = renderers[3]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\AllCommandoSkinPack\Meshes\MercSwordMesh.mesh"),
                        renderer = renderers[4]
                    }
                });
                TryCatchThrow("Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow("Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());

                //Adding the skin
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (FieldException e)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogWarning("Field causing issue: " + e.Message);
                InstanceLogger.LogError(e.InnerException);
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogError(e);
            }
        }
        
        /// <summary>
        /// Builds loaderCommand for LoaderBody: renderers 0, 1 and 2 each take CommandoMat and a
        /// new mesh, and no parts are deactivated.
        /// </summary>
        private static void AddLoaderBodyLoaderCommandSkin()
        {
            string bodyName = "LoaderBody";
            string skinName = "loaderCommand";
            try
            {
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                if (!bodyPrefab)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin because \"" + bodyName + "\" doesn't exist");
                    return;
                }
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();

                if (!modelLocator)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelLocator\" component");
                    return;
                }
                GameObject model = modelLocator.modelTransform.gameObject;
                ModelSkinController skinController = model ? model.GetComponent<ModelSkinController>() : null;

                if (!skinController)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }
                Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

                TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\AllCommandoSkinPack\Icons\loaderCommandIcon.png"));
                skin.name = skinName;
                skin.nameToken = "GARSALIX_SKIN_LOADERCOMMAND_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", () => skin.baseSkins = new SkinDef[]
                {
                    skinController.skins[0],
                });
                TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow("Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                TryCatchThrow("Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/CommonMat/CommandoMat.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[0]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/CommonMat/CommandoMat.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[1]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/CommonMat/CommandoMat.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[2]
                    }
                });
                // Mesh entries list the renderers in the order 2, 1, 0 while rendererInfos lists
                // 0, 1, 2; each entry names its own renderer, PilotFemaleMesh on 2, the folded
                // jumpsuit on 1 and LoaderMechPilot on 0.
                TryCatchThrow("Mesh Replacements", () => skin.meshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\AllCommandoSkinPack\Meshes\PilotFemaleMesh.mesh"),
                        renderer = renderers[2]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\AllCommandoSkinPack\Meshes\PilotFemaleFoldedOverJumpsuit.mesh"),
                        renderer = renderers[1]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\AllCommandoSkinPack\Meshes\LoaderMechPilot.mesh"),
                        renderer = renderers[0]
                    }
                });
                TryCatchThrow("Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow("Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());

                //Adding the skin
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (FieldException e)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogWarning("Field causing issue: " + e.Message);
                InstanceLogger.LogError(e.InnerException);
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogError(e);
            }
        }
        
        /// <summary>
        /// Builds commandoViend as an extra skin for CommandoBody itself: renderers 6, 0 and 3 all
        /// take voidCommandMat, but only renderer 6 gets a new mesh, so 0 and 3 keep their meshes
        /// under the new material.
        /// </summary>
        private static void AddCommandoBodyCommandoViendSkin()
        {
            string bodyName = "CommandoBody";
            string skinName = "commandoViend";
            try
            {
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                if (!bodyPrefab)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin because \"" + bodyName + "\" doesn't exist");
                    return;
                }
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();

                if (!modelLocator)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelLocator\" component");
                    return;
                }
                GameObject model = modelLocator.modelTransform.gameObject;
                ModelSkinController skinController = model ? model.GetComponent<ModelSkinController>() : null;

                if (!skinController)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }
                Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

                TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\AllCommandoSkinPack\Icons\commandoViendIcon.png"));
                skin.name = skinName;
                skin.nameToken = "GARSALIX_SKIN_COMMANDOVIEND_NAME";
                skin.rootObject = model;
                TryCatchThrow("Base Skins", () => skin.baseSkins = new SkinDef[]
                {
                    skinController.skins[0],
                });
                TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow("Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                TryCatchThrow("Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/allCommandoSkins/CommandoSkin/voidCommandMat.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[6]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/allCommandoSkins/CommandoSkin/voidCommandMat.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[0]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/allCommandoSkins/CommandoSkin/voidCommandMat.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[3]
                    }
                });
                // A single mesh entry, CommandoBody.mesh on renderer 6, the first of the three
                // renderers given voidCommandMat above.
                TryCatchThrow("Mesh Replacements", () => skin.meshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\AllCommandoSkinPack\Meshes\CommandoBody.mesh"),
                        renderer = renderers[6]
                    }
                });
                TryCatchThrow("Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow("Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());

                //Adding the skin
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (FieldException e)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogWarning("Field causing issue: " + e.Message);
                InstanceLogger.LogError(e.InnerException);
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogError(e);
            }
        }
        
        /// <summary>
        /// Builds multCommand for ToolbotBody: renderer 5 gets the CommandoMULT mesh with
        /// CommandoMat, and unlike every other builder it lists no base skin.
        /// </summary>
        private static void AddToolbotBodyMultCommandSkin()
        {
            string bodyName = "ToolbotBody";
            string skinName = "multCommand";
            try
            {
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                if (!bodyPrefab)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin because \"" + bodyName + "\" doesn't exist");
                    return;
                }
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();

                if (!modelLocator)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelLocator\" component");
                    return;
                }
                GameObject model = modelLocator.modelTransform.gameObject;
                ModelSkinController skinController = model ? model.GetComponent<ModelSkinController>() : null;

                if (!skinController)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }
                Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

                TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\AllCommandoSkinPack\Icons\multCommandIcon.png"));
                skin.name = skinName;
                skin.nameToken = "GARSALIX_SKIN_MULTCOMMAND_NAME";
                skin.rootObject = model;
                // An empty baseSkins array lists none of the body's existing skins for this one;
                // it also means no skins[0] access happens here, so an empty ToolbotBody skins
                // array cannot fail under Base Skins.
                TryCatchThrow("Base Skins", () => skin.baseSkins = Array.Empty<SkinDef>());
                TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow("Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                // Renderer 5 is the only renderer this skin sets a material for, and the mesh
                // entry below targets the same index.
                TryCatchThrow("Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/CommonMat/CommandoMat.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[5]
                    }
                });
                TryCatchThrow("Mesh Replacements", () => skin.meshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\AllCommandoSkinPack\Meshes\CommandoMULT.mesh"),
                        renderer = renderers[5]
                    }
                });
                TryCatchThrow("Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow("Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());

                //Adding the skin
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (FieldException e)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogWarning("Field causing issue: " + e.Message);
                InstanceLogger.LogError(e.InnerException);
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogError(e);
            }
        }
        
        /// <summary>
        /// Builds classicMand, the second CommandoBody skin: it targets the same renderers 6, 0 and
        /// 3 as commandoViend but uses ClassicMandoMat and replaces all three meshes, CommandoMesh
        /// on 6 and the left and right gun meshes on 0 and 3.
        /// </summary>
        private static void AddCommandoBodyClassicMandSkin()
        {
            string bodyName = "CommandoBody";
            string skinName = "classicMand";
            try
            {
                GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                if (!bodyPrefab)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin because \"" + bodyName + "\" doesn't exist");
                    return;
                }
                ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();

                if (!modelLocator)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelLocator\" component");
                    return;
                }
                GameObject model = modelLocator.modelTransform.gameObject;
                ModelSkinController skinController = model ? model.GetComponent<ModelSkinController>() : null;

                if (!skinController)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }
                Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

                TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\AllCommandoSkinPack\Icons\classicMandIcon.png"));
                skin.name = skinName;
                skin.nameToken = "GARSALIX_SKIN_CLASSICMAND_NAME";
                skin.rootObject = model;
                // skins[0] is still the body's first original skin even though commandoViend was
                // appended earlier, because Resize only adds at the end.
                TryCatchThrow("Base Skins", () => skin.baseSkins = new SkinDef[]
                {
                    skinController.skins[0],
                });
                TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow("Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                TryCatchThrow("Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/allCommandoSkins/ClassicCommando/ClassicMandoMat.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[6]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/allCommandoSkins/ClassicCommando/ClassicMandoMat.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[0]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>(@"Assets/allCommandoSkins/ClassicCommando/ClassicMandoMat.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[3]
                    }
                });
                // Unlike commandoViend, every renderer in rendererInfos also has a mesh entry
                // here, paired by the renderer each entry names.
                TryCatchThrow("Mesh Replacements", () => skin.meshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\AllCommandoSkinPack\Meshes\CommandoMesh.mesh"),
                        renderer = renderers[6]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\AllCommandoSkinPack\Meshes\ClassicLeftGun.mesh"),
                        renderer = renderers[0]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\AllCommandoSkinPack\Meshes\ClassicRightGun.mesh"),
                        renderer = renderers[3]
                    }
                });
                TryCatchThrow("Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow("Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());

                //Adding the skin
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                // Runs after commandoViend's append, so the array already holds that skin; for
                // example 2 original skins grow to 3 and then 4, with classicMand at index 3.
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            }
            catch (FieldException e)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogWarning("Field causing issue: " + e.Message);
                InstanceLogger.LogError(e.InnerException);
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogError(e);
            }
        }
        /// <summary>
        /// Runs action immediately and turns any exception it throws into a FieldException whose
        /// message is the label, so the builder's first catch can report which field failed; a null
        /// action does nothing.
        /// </summary>
        private static void TryCatchThrow(string message, Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception ex)
            {
                // The original exception is kept as InnerException, which the builders pass to
                // LogError after logging the label.
                throw new FieldException(message, ex);
            }
        }
        /// <summary>
        /// Private type that lets a builder's catch blocks tell a labelled field failure apart from
        /// any other exception thrown in the same try block.
        /// </summary>
        private class FieldException : Exception
        {
            /// <summary>
            /// Passes both arguments straight to Exception, so Message is exactly the label that
            /// was given to TryCatchThrow.
            /// </summary>
            public FieldException(string message, Exception innerException) : base(message, innerException) { }
        }
    }
}
