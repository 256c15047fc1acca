/*
 * Loads the garage with moto2 selected and its engine upgrade owned. It checks the shown bike's
 * name, its maxSpeed of 200 and its player-name label. NextCar and PreviousCar then wrap from
 * moto4 to moto1 and back, and after one frame exactly one scene object holds a RoarCar.
 */
using System.Linq;
using Racing;
using UnityEngine;
using Xunit;

public class GarageTests : Game
{
    [Fact]
    public void TheGarageShowsTheSelectedBikeWithItsUpgradesAndStepsRoundBothEnds()
    {
        GameSettings.SelectedVehicle = "moto2";
        GameSettings.OwnedItems.Add("moto2:engine");
        EngineHost.LoadScene("garage");
        Scenes.Frame();
        GarageManager garage = GarageManager.Instance;
        Assert.Equal("moto2", garage.CurrentCar.name);
        Assert.Equal(200f, garage.CurrentCar.maxSpeed);
        Assert.Equal(GameSettings.PlayerName, garage.CurrentCar.nameLabel.text);

        garage.NextCar();
        garage.NextCar();
        Assert.Equal("moto4", garage.CurrentCar.name);
        Assert.Equal(210f, garage.CurrentCar.maxSpeed);
        garage.NextCar();
        Assert.Equal("moto1", garage.CurrentCar.name);
        garage.PreviousCar();
        Assert.Equal("moto4", garage.CurrentCar.name);
        Scenes.Frame();
        Assert.Single(EngineHost.SceneObjects.Where(o => o.GetComponent<RoarCar>() != null));
    }
}
