using Xunit;

// Each job runs a whole app process against the one server; one at a time keeps their timing
// that of a person using the app.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
