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
public enum OpCode
{
    KEEPALIVE = 1,
    WELCOME = 2,
    STARTGAME = 3,
    MAKEMOVE = 4,
    UNDOMOVE = 5,
    REMATCH = 6,
    SHARENAME = 7,
}
