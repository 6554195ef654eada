using Xunit;

// The tests share static state (data store, message pump, render-state stack) and WinForms, which
// is not safe on several threads at once under Mono: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
