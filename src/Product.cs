public enum Product
{
    axe, burningboots, burningskull, cowboyboots, cowboyhat, crossbow, dagger, hellswings,
    knightsboots, knightshelmet, laserrifle, magnet, nakedboots, nakedskull, nanofibrousboots,
    nanofibroushelmet, quickshot, randomthing, removeads, revolver, sharpeye, souloftheskeleton,
    thelordofskulls
}
