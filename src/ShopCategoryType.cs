public enum ShopCategoryType
{
    showWindow, heroes, hats, weapons, boots, skills
}
