/// <summary>
/// Names of the pop-ups opened through GameController.InstantiatePopUp(PopUpType.X.ToString()).
/// </summary>
public enum PopUpType
{
    ConnectingToServer,
    Highscores,
    MenuQuestionnaire
}
