using Xunit;

// The app's state is static (CommonState, Application.Current): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
