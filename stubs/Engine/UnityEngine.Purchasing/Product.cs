// Stand-in for UnityEngine.Purchasing.Product and ProductMetadata (Unity IAP): a store product and
// its localised price. The billing stand-in has no store, so none is ever made.
namespace UnityEngine.Purchasing {
    public class Product {
        public ProductMetadata metadata { get; }
    }

    public class ProductMetadata {
        public decimal localizedPrice { get; }
        public string isoCurrencyCode { get; }
    }
}
