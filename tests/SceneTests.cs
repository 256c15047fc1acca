/*
 * Tests of the demo menu mode, which rides a bike behind the menu and leads to the garage, and of
 * the MeshCombiner that merges the scenery trees into one mesh and hides the trees.
 */
using UnityEngine;
using Xunit;

public class SceneTests : Game
{
    [Fact]
    public void TheMenuModeShowsTheMenuRidesTheScenesBikeAndItsFirstButtonLeadsToTheGarage()
    {
        Race(GameManager.RaceMode.Demo);
        Scenes.Run(1f);
        Assert.True(Gui.agm.activeSelf);
        Assert.Equal("demoBike", Bike.name);
        Assert.True(Bike.transform.position.z > Scenes.StartZ);
        Touch(Gui.ahk);
        // The garage scene must load within 2 seconds of scene time after the touch.
        RunUntil(() => Application.loadedLevelName == "garage", 2f);
    }

    [Fact]
    public void TheSceneryIsOneMeshOfItsTreesInPlaceAndTheTreesAreHidden()
    {
        Race(GameManager.RaceMode.Single);
        MeshCombiner scenery = Object.FindObjectOfType<MeshCombiner>();
        // A tree nested under another keeps its place.
        scenery.transform.GetChild(2).SetParent(scenery.transform.GetChild(1), true);
        Scenes.Frame();
        Mesh mesh = scenery.GetComponent<MeshFilter>().mesh;
        // With the tree moved under another tree, all 9 vertices are still present. Vertex 8 keeps
        // its world position, because SetParent was given worldPositionStays true.
        Assert.Equal(9, mesh.vertexCount);
        Assert.Equal(new Vector3(8f, 2f, 100f), mesh.vertices[8]);
        for (int i = 0; i < scenery.transform.childCount; i++)
        {
            Assert.False(scenery.transform.GetChild(i).gameObject.activeSelf);
        }
    }
}
