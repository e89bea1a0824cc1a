/*
 * Loads the plugin once through Play.Load and checks the catalogs. The survivor list must have 17
 * entries, and their body prefabs must form the body catalog in the same order, including "The
 * Mental". There must be ten masters, the necro monster master must use NecroBody, and the pirate
 * body must carry neither Captain supply-drop nor defense-matrix controller.
 */
using System.Linq;
using RoR2;
using Xunit;

namespace ThePack.Tests
{
    public class LoadTests
    {
        [Fact]
        public void LoadingThePluginHandsTheGameItsSurvivorsBodiesAndMasters()
        {
            Play.Load();

            Assert.Equal(17, SurvivorCatalog.allSurvivorDefs.Count());
            Assert.Equal(SurvivorCatalog.allSurvivorDefs.Select(s => s.bodyPrefab), BodyCatalog.allBodyPrefabs);
            Assert.Contains(BodyCatalog.allBodyPrefabs, b => b.name == "The Mental");
            Assert.Equal(10, MasterCatalog.allMasters.Count());
            Assert.Same(PackNecro.NecroBody, MasterCatalog.FindMasterPrefab("NecroMonsterMaster").GetComponent<CharacterMaster>().bodyPrefab);
            Assert.Null(PackPirate.PirateBody.GetComponent<CaptainSupplyDropController>());
            Assert.Null(PackPirate.PirateBody.GetComponent<CaptainDefenseMatrixController>());
        }
    }
}
