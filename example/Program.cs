// The start: plays the part of the game and of BepInEx. It makes the bodies, loads the plugin,
// makes the body catalog available, loads a language and prints each body's skins.
using System;
using AllCommandoSkinPack;
using RoR2;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Main makes one body per name, in this order, so each body's BodyIndex is its position in
        /// this array.
        /// </summary>
        public static readonly string[] BodyNames = { "CommandoBody", "HuntressBody", "MageBody", "MercBody", "TreebotBody", "LoaderBody", "ToolbotBody" };

        /// <summary>
        /// Builds what BodyCatalog.SetBodyPrefabs reads: a body whose ModelLocator points at a
        /// separate, unparented model object holding rendererCount child renderers and a
        /// ModelSkinController with one default skin that has no renderer infos or mesh
        /// replacements.
        /// </summary>
        public static GameObject MakeBody(string bodyName, int rendererCount)
        {
            GameObject model = new GameObject(bodyName + "Model");
            for (int i = 0; i < rendererCount; i++)
            {
                GameObject part = new GameObject("renderer" + i);
                part.AddComponent<Renderer>();
                part.transform.SetParent(model.transform);
            }
            // The game loads its default skins from its assets, with rootObject set before Awake, so this one is made without Awake.
            model.AddComponent<ModelSkinController>().skins = new[]
            {
                new SkinDef
                {
                    name = bodyName + "Default",
                    nameToken = "DEFAULT_SKIN",
                    rootObject = model,
                    rendererInfos = Array.Empty<CharacterModel.RendererInfo>(),
                    meshReplacements = Array.Empty<SkinDef.MeshReplacement>()
                }
            };
            GameObject body = new GameObject(bodyName);
            body.AddComponent<ModelLocator>().modelTransform = model.transform;
            return body;
        }

        public static void Main()
        {
            // Any Awake or Start the plugin has runs here, before the bodies exist; callbacks
            // queued on BodyCatalog.availability only run at MakeAvailable below.
            new GameObject("BepInEx").AddComponent<AllCommandoSkinPackPlugin>();
            GameObject[] bodies = Array.ConvertAll(BodyNames, bodyName => MakeBody(bodyName, 12));
            // The catalog keeps each controller's skins array as it stands now; if a controller is
            // given a new array afterwards, BodyCatalog.skins does not see it.
            BodyCatalog.SetBodyPrefabs(bodies);
            BodyCatalog.availability.MakeAvailable();
            Language language = new Language();
            language.LoadStrings();
            foreach (GameObject body in bodies)
            {
                Console.WriteLine(body.name);
                foreach (SkinDef skin in BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(body)])
                {
                    // GetString returns the token itself when no string was set for it, so a skin
                    // without a registered name prints its token.
                    Console.WriteLine("  " + skin.name + ": " + language.GetString(skin.nameToken));
                    foreach (CharacterModel.RendererInfo info in skin.rendererInfos)
                    {
                        // For a renderer with no replacement, Array.Find returns a default
                        // MeshReplacement; its null mesh tests false, so the line prints
                        // "unchanged".
                        SkinDef.MeshReplacement replacement = Array.Find(skin.meshReplacements, candidate => candidate.renderer == info.renderer);
                        Console.WriteLine("    " + info.renderer.gameObject.name + ": " + info.defaultMaterial.name + " (" + info.defaultMaterial.shader.name + "), mesh "
                            + (replacement.mesh ? replacement.mesh.name : "unchanged"));
                    }
                }
            }
        }
    }
}
