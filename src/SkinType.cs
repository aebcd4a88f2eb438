public enum SkinType
{
    Standart, Fireman, Cowboy, Knight, Nano
}
