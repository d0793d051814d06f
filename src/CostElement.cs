/*
 * Pairs one stuff type with an integer amount, as one entry of a cost list.
 */
using System;

[Serializable]
public class CostElement
{
    public StuffType Stuff;
    public int       Amount;

    public CostElement() {}
    public CostElement(StuffType stuff, int amount)
    {
        Stuff  = stuff;
        Amount = amount;
    }
}
