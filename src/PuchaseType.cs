public enum PuchaseType
{
    skulls, money
}
