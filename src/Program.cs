/*
 * Reads a shopping cart from the console as SKU-quantity lines, merges repeated SKUs, and prices
 * the cart against a fixed set of promotions. Main collects Product entries until "*" or the end
 * of input, then calls ConsolidateProducts, LoadPromotions and CalculateCartValue in that order.
 * CalculateCartValue relies on GetApplicablePromotions to write each product's NonPromoQuantity
 * and each promotion's PromoWeight before it sums, so these objects carry mutable state shared
 * between the methods. The total is unit price times non-promotional quantity for each product,
 * plus each applied promotion's value times its weight.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PromotionEngine
{
    class Program
    {
        /// <summary>
        /// Quantity is the total ordered, and NonPromoQuantity is the part charged at unit price,
        /// which is filled in during promotion matching.
        /// </summary>
        public class Product
        {
            public string SKU { get; set; }
            public decimal Price { get; set; }
            public int Quantity { get; set; }
            public int NonPromoQuantity { get; set; }
            public Product(string id, int quantity, int nonPromoQnty,int promoWt)
            {
                SKU = id;
                // The unit price depends only on the SKU, matched ignoring case, and any SKU other
                // than A, B, C or D keeps the default price of 0.
                switch (id.ToUpper())
                {
                    case "A":
                        Price = 50;
                        break;
                    case "B":
                        Price = 30;
                        break;
                    case "C":
                        Price = 20;
                        break;
                    case "D":
                        Price = 15;
                        break;
                    default:
                        break;
                }
                Quantity = quantity;
                NonPromoQuantity = nonPromoQnty;
            }
        }
        /// <summary>
        /// PromoText is read as &lt;bundle size&gt;-&lt;SKU or SKUs&gt;-&lt;label&gt;, PromoValue
        /// is the price of one bundle, and PromoWeight is set during matching to the number of
        /// bundles that apply.
        /// </summary>
        public class Promotion
        {
            public string PromoText { get; set; }
            public decimal PromoValue { get; set; }
            public int PromoWeight { get; set; }
        }

        static void Main(string[] args)
        {
            List<Product> cart = new List<Product>();
            List<Product> cartConsolidated = new List<Product>();
            List<Promotion> promotions = new List<Promotion>();

            while (true)
            {
                string userInput = "";
                string productInput = "";
                int quantityInput = 0;

                Console.WriteLine("Enter order in format <SKU-Unit> e.g. A-5, To calculate Cart value enter *");
                // Read inputs till user ends with *
                try
                {
                    userInput = Console.ReadLine();
                    // Entering "*", or the end of the input, ends input and moves on to pricing.
                    if (userInput == null || userInput.Equals("*",StringComparison.OrdinalIgnoreCase))
                    {
                        break;
                    }
                    // For "A-5" the first piece is "A" and the second is "5". Input with no dash
                    // has no second piece and throws IndexOutOfRangeException, and a non-numeric
                    // quantity throws FormatException.
                    productInput = userInput.Split('-')[0];
                    quantityInput = Convert.ToInt32(userInput.Split('-')[1]);
                }
                catch (IndexOutOfRangeException ie)
                {
                    Console.WriteLine("There was an error in input format. Please try again. <SKU-Unit> e.g. A-5");
                    continue;
                }
                catch (FormatException fe)
                {
                    Console.WriteLine("There was an error in input format. Please try again. <SKU-Unit> e.g. A-5");
                    continue;
                }
                catch (Exception e)
                {
                    // Other failures, such as a quantity too large for an int, land here.
                    Console.WriteLine("There was an error. Please try again.");
                    continue;
                }

                try
                {
                    // NonPromoQuantity starts at 0 and is set later by GetApplicablePromotions.
                    Product p = new Product(productInput, quantityInput, 0, 0);
                    cart.Add(p);
                }
                catch(Exception e)
                {
                    Console.WriteLine("There was an error. Please try again.");
                    continue;
                }
            }

            // Consolidate Products in cart in case duplicate entries
            cartConsolidated = ConsolidateProducts(cart);

            // Load Active Promotions
            promotions = LoadPromotions();

            // Calculate Cart Value
            decimal cartValue = CalculateCartValue(cartConsolidated, promotions);

            // Output to Console
            Console.WriteLine("--------------------------------");
            Console.WriteLine("Total Cart Value : " + cartValue.ToString());
            Console.ReadLine();
        }
        /// <summary>
        /// Consolidates Products in Cart
        /// </summary>
        static List<Product> ConsolidateProducts(List<Product> products)
        {
            List<Product> prod = new List<Product>();
            
            // Keeps the first entry for each SKU, compared ignoring case, and adds the quantities
            // of later entries into it. For example, A-2, a-3, B-1 becomes A with 5 and B with 1,
            // in first-seen order. The input Product objects themselves are modified.
            foreach (var product in products)
            {
                int dupFlag = 0;
                if (prod.Count == 0)
                {
                    prod.Add(product);
                }
                else
                {
                    foreach (var item in prod)
                    {
                        if (string.Equals(item.SKU, product.SKU, StringComparison.OrdinalIgnoreCase))
                        {
                            item.Quantity += product.Quantity;
                            dupFlag = 1;
                        }
                    }
                    if (dupFlag == 0)
                    {
                        prod.Add(product);
                        dupFlag = 0;
                    }
                }
            }
            return prod;
        }
        /// <summary>
        /// Calculates Cart Value
        /// </summary>
        static decimal CalculateCartValue(List<Product> cartProducts, List<Promotion> activePromotions)
        {
            decimal totalCartValue = 0;
            decimal productCartValue = 0;

            // This call must come before the sums, because it writes the NonPromoQuantity and
            // PromoWeight values that the sums read.
            List<Promotion> applicablePromotions = GetApplicablePromotions(cartProducts, activePromotions);
            foreach (var product in cartProducts)
            {
                // Non-promotional units are charged at unit price and then each applied promotion
                // adds its value times its bundle count. For example, A-5 gives 2*50 + 1*130 =
                // 230.
                productCartValue = product.NonPromoQuantity * product.Price;
                totalCartValue += productCartValue;
            }
            foreach (var promotion in applicablePromotions)
            {
                totalCartValue += promotion.PromoValue * promotion.PromoWeight;
            }
            return totalCartValue;
        }
        /// <summary>
        /// Gets Applicable Promotions
        /// </summary>
        static List<Promotion> GetApplicablePromotions(List<Product> products, List<Promotion> activePromotions)
        {
            List<Promotion> applicablePromotions = new List<Promotion>();
            int quantity;

            foreach (var prod in products)
            {
                foreach (var promo in activePromotions)
                {
                    // A promotion matches when its SKU part equals the upper-cased SKU or contains
                    // it, so "C&D" matches both C and D.
                    if (promo.PromoText.Split('-')[1] == prod.SKU.ToUpper() || promo.PromoText.Split('-')[1].Contains(prod.SKU.ToUpper()))
                    {

                        quantity = Convert.ToInt32(promo.PromoText.Split('-')[0]);
                        // A bundle size of 0 marks a combination promotion, which is counted from
                        // two SKUs instead of from one SKU's quantity.
                        if (quantity == 0)
                        {
                            string sourceString = promo.PromoText.Split('-')[1];
                            if (sourceString.Contains('&'))
                            {
                                try
                                {
                                    // The bundle count is the smaller of the C and D quantities.
                                    // With C-2 and D-3 this gives 2, leaving C with 0 units and D
                                    // with 1 unit at unit price, for a total of 2*30 + 15 = 75.
                                    promo.PromoWeight = (products.Find(x => x.SKU.ToUpper() == "C")).Quantity <= (products.Find(x => x.SKU.ToUpper() == "D")).Quantity ? (products.Find(x => x.SKU.ToUpper() == "C")).Quantity : (products.Find(x => x.SKU.ToUpper() == "D")).Quantity;
                                    prod.NonPromoQuantity = prod.Quantity - promo.PromoWeight ;
                                    applicablePromotions.Add(promo);

                                }
                                catch (NullReferenceException ne)
                                {
                                    // If C or D is missing from the cart, Find returns null and
                                    // reading Quantity throws, so the product is charged at full
                                    // unit price.
                                    prod.NonPromoQuantity = prod.Quantity;
                                }
                                catch (Exception e)
                                {

                                }
                            }
                        }
                        else
                        {
                            if (prod.Quantity >= quantity)
                            {
                                // Integer division counts whole bundles. B-5 with a bundle size of
                                // 2 gives 2 bundles and 1 leftover unit, so 2*45 + 30 = 120.
                                promo.PromoWeight = prod.Quantity / quantity;
                                prod.NonPromoQuantity = prod.Quantity - promo.PromoWeight * quantity;
                                applicablePromotions.Add(promo);
                            }
                            else
                                prod.NonPromoQuantity = prod.Quantity;
                        }
                    }
                }
            }
            // Distinct compares by reference because Promotion does not override Equals. This
            // drops the second addition of the C&D promotion when both C and D match it.
            return applicablePromotions.Distinct().ToList();
        }
        /// <summary>
        /// Loads Active Promotions
        /// </summary>
        static List<Promotion> LoadPromotions()
        {
            // Each call builds new Promotion objects, so the PromoWeight values written during
            // matching start from fresh instances.
            List<Promotion> promotions = new List<Promotion>();
            Promotion promo1 = new Promotion();
            
            promo1.PromoText = "3-A-P130";
            promo1.PromoValue = 130;
            promotions.Add(promo1);
            
            Promotion promo2 = new Promotion();
            promo2.PromoText = "2-B-P45";
            promo2.PromoValue = 45;
            promotions.Add(promo2);
            
            Promotion promo3 = new Promotion();
            promo3.PromoText = "0-C&D-P30";
            promo3.PromoValue = 30;
            promotions.Add(promo3);

            return promotions;
        }

    }
}
