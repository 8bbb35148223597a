namespace StaticData
{
    /// <summary>
    /// Bank offer badge. BankItem shows the badge icon whose index equals the value (0 ico_hot,
    /// 1 ico_sale, 2 ico_top), so None lies outside 0..2 and shows none.
    /// </summary>
    public enum BankItemType
    {
        None = -1,
        Hot = 0,
        Sale = 1,
        Top = 2
    }
}
