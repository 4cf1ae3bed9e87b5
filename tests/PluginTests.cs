/*
 * These tests load the skin pack plugin into a catalog of bodies made by Program.MakeBody, capture
 * what it logs, and then inspect the skins, catalog entries, language strings and materials it
 * leaves behind. Each test goes through Load, which swaps the global Console.Out and replaces the
 * catalog's body prefabs, so the tests can't share a run; parallel runs are turned off below for
 * that reason.
 */
using System;
using System.IO;
using System.Linq;
using AllCommandoSkinPack;
using Example;
using RoR2;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class PluginTests
    {
        /// <summary>
        /// These are the skins each body should carry after its default skin, in order. Commando
        /// appears twice, and the order is compared exactly.
        /// </summary>
        private static readonly (string Body, string Skin)[] AddedSkins =
        {
            ("CommandoBody", "commandoViend"),
            ("CommandoBody", "classicMand"),
            ("HuntressBody", "huntressCommand"),
            ("MageBody", "artificerCommand"),
            ("MercBody", "mercCommand"),
            ("TreebotBody", "rexCommand"),
            ("LoaderBody", "loaderCommand"),
            ("ToolbotBody", "multCommand")
        };

        // Loads the plugin as BepInEx does into a catalog of these bodies, and gives what it logged.
        private static string Load(params GameObject[] bodies)
        {
            // The stub log source writes to the console, so redirecting it captures every warning
            // and error.
            TextWriter standardOutput = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                // The prefabs are registered first, the plugin is attached next, and catalog
                // availability is fired last, as the game would do it.
                BodyCatalog.SetBodyPrefabs(bodies);
                new GameObject("BepInEx").AddComponent<AllCommandoSkinPackPlugin>();
                BodyCatalog.availability.MakeAvailable();
            }
            finally
            {
                // Standard output is restored even when the plugin throws, so a failure doesn't
                // silence later tests.
                Console.SetOut(standardOutput);
            }
            return log.ToString();
        }

        private static GameObject[] AllBodies()
        {
            // Index order follows Program.BodyNames, and the tests rely on it: 1 is Huntress, 2
            // Mage, 3 Merc, 4 Treebot.
            return Array.ConvertAll(Program.BodyNames, bodyName => Program.MakeBody(bodyName, 12));
        }

        private static SkinDef[] Skins(GameObject body)
        {
            // This path from body through ModelLocator.modelTransform to ModelSkinController is
            // the one the failure test breaks at each step.
            return body.GetComponent<ModelLocator>().modelTransform.GetComponent<ModelSkinController>().skins;
        }

        [Fact]
        public void StartGivesTheBundlesMaterialsTheGamesShader()
        {
            GameObject[] bodies = AllBodies();
            Load(bodies);
            Material[] materials = bodies.SelectMany(Skins).SelectMany(skin => skin.rendererInfos).Select(info => info.defaultMaterial).Distinct().ToArray();
            // The default skins are counted too, so all skins together use exactly five distinct
            // materials.
            Assert.Equal(5, materials.Length);
            Assert.All(materials, material => Assert.Equal("HGStandard", material.shader.name));
        }

        [Fact]
        public void LoadedLanguageNamesTheSkins()
        {
            Load(AllBodies());
            // A fresh Language is built after loading, so LoadStrings must pick up the tokens the
            // plugin registered.
            Language language = new Language();
            language.LoadStrings();
            string[] tokens = { "HUNTRESSCOMMAND", "ARTIFICERCOMMAND", "REXCOMMAND", "MERCCOMMAND", "LOADERCOMMAND", "COMMANDOVIEND", "MULTCOMMAND", "CLASSICMAND" };
            Assert.Equal(new[] { "Commandress", "Commandificer", "Command-EX", "Commandenary", "Comloader", "Voidmando", "CMD-O", "Veteran" },
                tokens.Select(token => language.GetString("GARSALIX_SKIN_" + token + "_NAME")));
        }

        [Fact]
        public void SkinsGoOnTheirBodiesAndIntoTheCatalog()
        {
            GameObject[] bodies = AllBodies();
            // An empty log means no warning or error was raised for any body.
            Assert.Equal("", Load(bodies));
            foreach (GameObject body in bodies)
            {
                SkinDef[] skins = Skins(body);
                Assert.Equal(body.name + "Default", skins[0].name);
                Assert.Equal(AddedSkins.Where(added => added.Body == body.name).Select(added => added.Skin), skins.Skip(1).Select(skin => skin.name));
                // The catalog must hold this same array instance at the body's index, not a copy.
                Assert.Same(skins, BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(body)]);
            }

            SkinDef[] huntressSkins = Skins(bodies[1]);
            SkinDef huntress = huntressSkins[1];
            // Inactive renderers are included, so indices 10, 1 and 11 count hidden children.
            Renderer[] renderers = huntress.rootObject.GetComponentsInChildren<Renderer>(true);
            Assert.Equal("huntressCommandIcon", huntress.icon.name);
            Assert.Equal("GARSALIX_SKIN_HUNTRESSCOMMAND_NAME", huntress.nameToken);
            Assert.Equal(new[] { huntressSkins[0] }, huntress.baseSkins);
            Assert.Equal(new[] { renderers[10], renderers[1], renderers[11] }, huntress.rendererInfos.Select(info => info.renderer));
            Assert.Equal(new[] { "CommandoMat", "CommandoMat", "huntScarfMat" }, huntress.rendererInfos.Select(info => info.defaultMaterial.name));
            Assert.Equal(new[] { renderers[10], renderers[1] }, huntress.meshReplacements.Select(replacement => replacement.renderer));
            Assert.Equal(new[] { "HuntressMesh", "BowMesh" }, huntress.meshReplacements.Select(replacement => replacement.mesh.name));
        }

        [Fact]
        public void MissingBodyOrComponentIsReportedAndTheOtherSkinsStillGoIn()
        {
            GameObject[] bodies = AllBodies();
            // No body is named HuntressBody, so that skin is reported as missing.
            bodies[1] = new GameObject("NotHuntressBody");
            bodies[2] = new GameObject("MageBody");
            // This Treebot has a model but no ModelSkinController on it.
            GameObject bareModel = new GameObject("TreebotBodyModel");
            bodies[4] = new GameObject("TreebotBody");
            bodies[4].AddComponent<ModelLocator>().modelTransform = bareModel.transform;

            string log = Load(bodies);

            Assert.Contains("[Warning:AllCommandoSkinPack] Failed to add \"huntressCommand\" skin because \"HuntressBody\" doesn't exist", log);
            Assert.Contains("Failed to add \"artificerCommand\" skin to \"MageBody\" because it doesn't have \"ModelLocator\" component", log);
            Assert.Contains("Failed to add \"rexCommand\" skin to \"TreebotBody\" because it doesn't have \"ModelSkinController\" component", log);
            // Merc is still skinned despite the three failures before it.
            Assert.Equal(new[] { "MercBodyDefault", "mercCommand" }, Skins(bodies[3]).Select(skin => skin.name));
            // Creating a SkinDef outside the plugin is expected to throw here.
            Assert.Throws<NullReferenceException>(() => ScriptableObject.CreateInstance<SkinDef>());
        }

        [Fact]
        public void FailingFieldIsNamedWithItsCauseAndTheBodyKeepsItsDefaultSkin()
        {
            GameObject[] bodies = AllBodies();
            bodies[3] = Program.MakeBody("MercBody", 4);

            string log = Load(bodies);

            // A field failure logs three consecutive lines: the skin and body, the field name,
            // then the exception as an error.
            Assert.Contains("[Warning:AllCommandoSkinPack] Failed to add \"mercCommand\" skin to \"MercBody\"" + Environment.NewLine
                + "[Warning:AllCommandoSkinPack] Field causing issue: Renderer Infos" + Environment.NewLine
                + "[Error:AllCommandoSkinPack] System.IndexOutOfRangeException", log);
            Assert.Equal(new[] { "MercBodyDefault" }, Skins(bodies[3]).Select(skin => skin.name));
            // A later body still gets its added skin after Merc fails.
            Assert.Equal(2, Skins(bodies[6]).Length);
        }
    }
}
