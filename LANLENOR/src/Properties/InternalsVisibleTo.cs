// The test project drives the program's internal services and data classes directly.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("LANLENOR.Tests")]
