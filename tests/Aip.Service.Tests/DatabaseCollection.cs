namespace Aip.Service.Tests;

/// <summary>The tests that share the test database run one at a time.</summary>
[CollectionDefinition("Database", DisableParallelization = true)]
public class DatabaseCollection
{
}
