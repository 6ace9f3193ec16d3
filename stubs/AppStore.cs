// Stand-in for the platform's app store (in-app purchases). There is no billing here: a purchase
// answers unpaid and nothing is owned, unless a test's own call to SetOwned says otherwise.
using System.Collections.Generic;

public static class AppStore
{
    private static readonly List<string> s_owned = new List<string>();

    // True when the product is paid for.
    public static bool Purchase(string a_productID)
    {
        return s_owned.Contains(a_productID);
    }

    public static List<string> GetOwnedProducts()
    {
        return new List<string>(s_owned);
    }

    // For tests only.
    public static void SetOwned(string a_productID, bool a_owned)
    {
        s_owned.Remove(a_productID);
        if (a_owned)
        {
            s_owned.Add(a_productID);
        }
    }
}
