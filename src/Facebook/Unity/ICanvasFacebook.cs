/*
 * Declares the canvas-only payment call, which takes a product, quantity bounds and pricing
 * identifiers and reports back through an IPayResult callback.
 */
namespace Facebook.Unity {
  internal interface ICanvasFacebook : IFacebook {
    void Pay(
      string product,
      string action,
      int quantity,
      int? quantityMin,
      int? quantityMax,
      string requestId,
      string pricepointId,
      string testCurrency,
      FacebookDelegate<IPayResult> callback);
  }
}
