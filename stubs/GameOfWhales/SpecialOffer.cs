// Stand-in for the Game of Whales SDK (SpecialOffer): an offer for one product; the stand-in never makes one.
using System;

public class SpecialOffer
{
    public string product;
    public DateTime finishedAt;
    public float countFactor;
}
