public enum TrickType
{
    Salto,
    Chain
}
