// Stands in for Plugin.StoreReview: a review request goes to the store app, so it is written to the device log.
namespace Plugin.StoreReview
{
    public static partial class CrossStoreReview
    {
        public static IStoreReview Current { get; } = new StoreReview();
    }

    public partial interface IStoreReview
    {
        Task RequestReview(bool testMode);
    }

    sealed partial class StoreReview : IStoreReview
    {
        public Task RequestReview(bool testMode)
        {
            StandIn.Device.Log($"review: in-app review requested{(testMode ? " (test mode)" : "")}");
            return Task.CompletedTask;
        }
    }
}
