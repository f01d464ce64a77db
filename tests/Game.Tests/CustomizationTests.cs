/*
 * Tests the avatar customization screen and its shop by clicking and dragging through GameTestKit
 * and then reading GameController.storage.student directly. Open starts the game and enters the
 * screen. It returns what Start gave back, so a test can "quit" and start again from it to check
 * what was kept. Buy selects a shop entry, presses the shop's Buy button and returns the shown
 * state. Some tests change coins, crystals or the inventory on the student directly, so that only
 * one refusal rule applies.
 */
using Assets.WebServices.Models;
using Xunit;

[Collection("game")]
public class CustomizationTests
{
    private readonly ServerFixture server;

    public CustomizationTests(ServerFixture server)
    {
        this.server = server;
    }

    /// <summary>
    /// The property reads the student anew on each use, so after a restart it sees the student of
    /// the new game.
    /// </summary>
    private static Student Student => GameController.storage.student;

    private string Open()
    {
        // The returned string is handed back to Start(server, data) by the tests that restart. The
        // "wait 2" gives the customization screen time to open.
        string data = GameTestKit.Start(server);
        GameTestKit.Play("click Canvas/PlayerCustomization", "wait 2");
        return data;
    }

    private static string Buy(string item)
    {
        return GameTestKit.Play("click " + item, "click Shop(Clone)/Buy", "wait 1", "show");
    }

    [Fact]
    public void SkinAndFaceCycleShowOnTheAvatarAndAreKeptAcrossARestart()
    {
        string data = Open();

        // One click each on Skin and Face moves both one step, to Orange and Surprised. After
        // "quit" and a restart, the student must still hold them.
        string shown = GameTestKit.Play("click Canvas/Skin", "click Canvas/Face", "show", "quit");

        Assert.Contains("Player/Faces/Surprised", shown);
        GameTestKit.Start(server, data);
        Assert.Equal("Orange", Student.SkinColor);
        Assert.Equal("Surprised", Student.FaceType);
    }

    [Fact]
    public void AnItemDraggedOntoItsZoneIsEquippedAndTheOldOneGoesBackToItsSlot()
    {
        Open();

        // Dragging the level-3 hat in slot 4 onto HatZone equips it. The hat worn before, at level
        // 1, goes back to Items[3], and Health shows the base 1 plus the hat's 3.
        string shown = GameTestKit.Play("drag Item#4 HatZone", "show");

        Assert.Equal(3, Student.Inventory.Hat.Level);
        Assert.Equal(1, Student.Inventory.Items[3].Level);
        Assert.Contains("Player/Hats/3", shown);
        Assert.Contains("Canvas/Health: Text \"1<color=#00FF0CFF> + 3</color>\"", shown);
    }

    [Fact]
    public void AnItemDraggedOntoTheSellZoneIsSoldForHalfItsPrice()
    {
        Open();

        // Selling leaves 3 of the 4 starting items and 200 coins, the amount the test name gives
        // as half the item's price.
        string shown = GameTestKit.Play("drag Item#2 Sell", "show");

        Assert.Equal(3, Student.Inventory.Items.Count);
        Assert.Contains("Canvas/Coins: Text \"200\"", shown);
    }

    [Fact]
    public void BuyRefusesWithNothingSelectedTooFewCoinsOrTooFewCrystals()
    {
        Open();
        // This opens the shop popup; the first Buy clicks the popup itself, so no item is
        // selected.
        GameTestKit.Play("click Canvas/Buy");

        Assert.Contains("Please select an item", Buy("Shop(Clone)"));
        // Hat#2 costs 200 coins and Hat#15 costs 15 crystals; the starting student has too few of
        // each. None of the three refusals may change the 4 items.
        Assert.Contains("Not enough coins! The item price is 200", Buy("Hat(Clone)#2"));
        Assert.Contains("Not enough crystalls! The item price is 15", Buy("Hat(Clone)#15"));
        Assert.Equal(4, Student.Inventory.Items.Count);
    }

    [Fact]
    public void BuyRefusesWhenTheInventoryIsFull()
    {
        Open();
        Student.Coins = 1000;
        // Filling the inventory with level-1 hats up to INVENTORY_SIZE, with 1000 coins, makes a
        // full inventory the only reason left to refuse.
        while (Student.Inventory.Items.Count < PlayerCustomization.INVENTORY_SIZE)
            Student.Inventory.Items.Add(new InventoryItem(0, 0, 1, InventoryItem.ItemType.Hat, 1));
        GameTestKit.Play("click Canvas/Buy");

        Assert.Contains("Inventory is full", Buy("Hat(Clone)#1"));
        Assert.Equal(1000, Student.Coins);
    }

    [Fact]
    public void AGoodPurchaseIsPaidPutIntoTheInventoryAndClosesTheShop()
    {
        Open();
        // Selling Item#2 first frees a slot and gives 200 coins. Buying Hat#1 at 100 then leaves
        // 100 coins, and the hat lands at Items[3] behind the 3 items left.
        GameTestKit.Play("drag Item#2 Sell", "click Canvas/Buy");

        string shown = Buy("Hat(Clone)#1");

        Assert.Contains("popups: (none)", shown);
        Assert.Contains("Canvas/Coins: Text \"100\"", shown);
        Assert.Equal("Hat", Student.Inventory.Items[3].Type);
        // With 20 crystals, Hat#15 at 15 crystals leaves 5. The two Play outputs are joined and
        // searched as one string.
        Student.Crystalls = 20;
        Assert.Contains("Canvas/Crystalls: Text \"5\"", GameTestKit.Play("click Canvas/Buy") + Buy("Hat(Clone)#15"));
    }

    [Fact]
    public void ResetStartsOverWithANewStudentKeptAcrossARestart()
    {
        string data = Open();
        // The sale's 200 coins and the missing item must not survive Reset. After the restart the
        // new student has 0 coins and 4 items.
        GameTestKit.Play("drag Item#2 Sell", "click Canvas/Reset", "quit");

        GameTestKit.Start(server, data);

        Assert.Equal(0, Student.Coins);
        Assert.Equal(4, Student.Inventory.Items.Count);
    }
}
