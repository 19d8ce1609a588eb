/// <summary>
/// Numbers the six board piece kinds from 1, and three camera views.
/// </summary>
public enum WarBoardPieceType
{
    Fighter = 1,
    Archer = 2,
    Horseman = 3,
    Mage = 4,
    Elite = 5,
    Warlord = 6
}
public enum CameraAngle
{
    menu = 0,
    LightTeam = 1,
    DarkTeam = 2,
}
