/*
 * Checks the shop pages: the home grids, the product and category lists, the product page, the
 * links and the buy button. The pages browse without a login. Buy Now leads to the login page
 * unless a user is logged in, and otherwise runs the payment step.
 */
using System;
using Xunit;

namespace ralvoria.Tests
{
    public class ShopTests : PhoneTest
    {
        [Fact]
        public void ShopHomeShowsTheGridsAndItsTapsOpenTheirPages()
        {
            // Sets the app version that the device layer reports through AppInfo before the shop
            // opens.
            Xamarin.Essentials.PhoneDevice.AppVersion = "1.0.3";
            var home = OpenFromMenu("Shop");
            // Grids show two products per row, so three products render as one full row and one
            // half row.
            Assert.Contains("label: TRENDING PRODUCTS\n- Ankara Maxi Dress | USD 45 | Kitenge Wrap Dress | USD 38\n- Kente Long Sleeve | USD 30\n", home);
            Assert.Contains("label: FEATURED PRODUCTS\n- Kitenge Wrap Dress | USD 38 | Dashiki Shirt | USD 25\n- Print Tote Bag | USD 15\n", home);

            Assert.Contains("PRINT TOTE BAG", Do("tap Print Tote Bag"));
            Assert.Contains("== All Products ==", Do("back", "tap All Products"));
            Assert.Contains("== All Categories ==", Do("back", "tap Categories"));
            Assert.Contains("web: http://www.university.example", Do("back", "tap Website"));
            Assert.Contains("web: https://web.facebook.com/", Do("back", "tap Facebook"));
            Assert.Contains("== About Phone ==", Do("back", "tap My Phone"));
            Assert.Contains("This is the official Mobile App of Bright Threads Boutique", Do("back", "tap About"));
            Assert.Contains("Coming in Verion 2.0", Do("back", "tap Special Offers"));
            // Our Offices opens an action sheet. Cancel opens no map, while choosing the office
            // opens the map at its coordinates with its name, and no location alert appears.
            Assert.Contains("[sheet] Bright Threads Boutique", Do("OK", "tap Our Offices"));
            Do("Cancel");
            Assert.DoesNotContain(Phone.Opened, line => line.StartsWith("maps:"));
            Do("tap Our Offices", "Our Offices");
            Assert.Contains("maps: 3.0109195,30.9123641 (Bright Threads Boutique - South Africa)", Phone.Opened);
            Assert.DoesNotContain("Location Denied", Phone.Screen());
            Assert.Contains("== Login ==", Do("tap Login"));
        }

        [Fact]
        public void CatalogListsEveryProductOrOneCategorysOnly()
        {
            var all = Do("menu", "tap Shop", "tap All Products");
            foreach (var product in new[] { "Ankara Maxi Dress", "Kitenge Wrap Dress", "Dashiki Shirt", "Kente Long Sleeve", "Print Tote Bag" })
                Assert.Contains(product, all);

            var shirts = Do("tap Categories", "tap Shirts");
            Assert.Contains("== Shirts Products ==", shirts);
            // A category page lists only its own products, in the same two-per-row layout.
            Assert.Contains("label: SHIRTS PRODUCTS\n- Dashiki Shirt | USD 25 | Kente Long Sleeve | USD 30\n", shirts);
            Assert.DoesNotContain("Ankara", shirts);
            Assert.Contains("DASHIKI SHIRT", Do("tap Dashiki Shirt"));
            Assert.Contains("== All Products ==", Do("back", "tap All Products"));
        }

        [Fact]
        public void CategoriesShowTheirProductCountAndPriceRange()
        {
            var categories = Do("menu", "tap Shop", "tap Categories");
            // Each category row shows its product count and its lowest and highest price, so a
            // single product gives equal bounds.
            Assert.Contains("- Kitenge Dresses | 2 | USD 38 - 45 | Shirts | 2 | USD 25 - 30\n- Bags | 1 | USD 15 - 15", categories);
            Assert.Contains("label: BAGS PRODUCTS\n- Print Tote Bag | USD 15\n", Do("tap Bags"));
            Assert.Contains("== All Products ==", Do("back", "tap All Products"));
        }

        [Fact]
        public void ProductProfileShowsTheProductAndBuyNowAsksForLoginWhenNoOneIsLoggedIn()
        {
            var profile = Do("menu", "tap Shop", "tap Kitenge Wrap Dress");
            // The carousel lists both image addresses of the product.
            Assert.Contains("carousel: http://shop.example/img/product-img/wrap1.jpg | http://shop.example/img/product-img/wrap2.jpg\n", profile);
            Assert.Contains("label: USD: 38", profile);
            Assert.Contains("label: Wrap dress with a waist tie", profile);
            Assert.Contains("label: 7", profile);

            // Buy Now without a login leads to the login page.
            Assert.Contains("== Login ==", Do("tap Buy Now"));
        }

        [Fact]
        public void BuyNowWhenLoggedInAsksPayPalWhichAnswersUnpaid()
        {
            LogIn();
            // When a user is logged in, Buy Now runs the payment step, and an unpaid answer ends
            // as a cancelled transaction.
            Assert.Contains("Transaction Cancelled", Do("menu", "tap Shop", "tap Dashiki Shirt", "tap Buy Now"));
        }
    }
}
