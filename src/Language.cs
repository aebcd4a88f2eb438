/// <summary>
/// Eight language choices, with English first as value zero.
/// </summary>
public enum Language
{
    English, Russuan, Chinese, Korean, Japanese, Spanish, French, German
}
