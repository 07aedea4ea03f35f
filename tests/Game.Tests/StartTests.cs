using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void GameSceneStartsWithTheTruckFromResourcesAndTheDashboardSet()
    {
        StartGame();
        Host.Run(1);

        Assert.Equal("Renault", Truck.name);
        Assert.Same(Obj("Truck").transform, Truck.transform.parent);
        Assert.True(Prefs.GetTruckBought("Renault") && Prefs.GetTruckBought("CurtainSide"));
        Assert.Equal(1f, Get<Image>("UI/DashBoard/Fuel/Radial").fillAmount);
        Assert.Equal("3/3", TextOf("UI/DashBoard/Change Camera Button/Text"));
        Assert.Equal("D2", TextOf("UI/DashBoard/RPM/Gear"));
    }
}
