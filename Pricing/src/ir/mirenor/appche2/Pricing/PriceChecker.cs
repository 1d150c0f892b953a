/*
 * Declares PriceChecker, an empty class in the pricing namespace.
 */
namespace ir.mirenor.appche2.Pricing
{
    public class PriceChecker 
    {
        
    }
}
