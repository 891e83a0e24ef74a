/// <summary>
/// Plain holder pairing a product ID with its price as text.
/// </summary>
public class ProductInfo
{
    public string ID;
    public string Price;
}
