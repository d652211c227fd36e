// Panels shared by the Map and Level scenes (owner: the Map scene's builder).
using UnityEngine;

public static partial class Scenes
{
    public static LevelSelectedPopup LevelPopup(Transform canvas) { return Kit.Fill(Kit.Add<LevelSelectedPopup>("LevelSelectedPopup", canvas, false)); }
    public static BuyLivesPanel BuyLives(Transform canvas) { return Kit.Fill(Kit.Add<BuyLivesPanel>("BuyLivesPanel", canvas, false)); }
    public static BuyCoinShopPanel CoinShop(Transform canvas) { return Kit.Fill(Kit.Add<BuyCoinShopPanel>("BuyCoinShopPanel", canvas, false)); }
    public static BoosterShop BoosterShopPanel(Transform canvas) { return Kit.Fill(Kit.Add<BoosterShop>("BoosterShop", canvas, false)); }
}
