using System;
using System.Linq;
using RaldaNo;

// An id-indexed list of a handful of products.
var products = new TDList<Product>(new[]
{
    new Product { Id = 1, Code = "APL", Description = "Apple" },
    new Product { Id = 32, Code = "BAN", Description = "Banana" },
    new Product { Id = 4, Code = "CHR", Description = "Cherry" },
});
Console.WriteLine($"{products} Id 32 is {products.GetById(32L).CodeAndDescription}");
Console.WriteLine($"Add a second Id 4: {products.Add(new Product { Id = 4, Code = "DUP" })}");

// Reorder with an allow-check that keeps Cherry out of the first place.
products.MoveUp(products.GetById(4L));
products.MoveUp(products.GetById(4L), (moving, passed) => passed.Code != "APL");
Console.WriteLine($"After moving Cherry up: {string.Join(", ", products.Select(p => p.Code))}");

// Ids as a delimited list and back.
var ids = products.GetDelimitedIdList();
Console.WriteLine($"Ids {ids} read back as {string.Join(", ", ids.GetInt64Array())}");

// Aliases of a SQL select list.
Console.WriteLine($"Aliases: {string.Join(", ", TDAlias.GetAliasesList("[F1] AS A1, f2 a2, f3"))}");

// Messages of nested exceptions.
var error = new AggregateException(new InvalidOperationException("Stock is empty", new TimeoutException("Store did not answer")));
Console.WriteLine($"Error: {error.GetExceptionMessage(" / ")}");

public class Product : IdCodeDescA
{
}
