/*
 * Shared base for the integration tests: one hosted site per test class through the factory
 * fixture, and one HTTP client for it. Every database call runs in its own DI scope and gets its
 * own context. The assembly attribute turns off parallel runs because all tests share one live
 * database.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using VeldaLix.DbContexts;
using VeldaLix.Models;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VeldaLix.Tests;

/// <summary>
/// Runs the site as Program.cs joins it, on the database that appsettings.json names.
/// </summary>
public abstract class SiteTests : IClassFixture<WebApplicationFactory<Program>>
{
    protected readonly WebApplicationFactory<Program> Factory;
    protected readonly HttpClient Client;

    protected SiteTests(WebApplicationFactory<Program> factory)
    {
        Factory = factory;
        Client = factory.CreateClient();
    }

    /// <summary>
    /// A fresh scope per call means no tracked entities carry over between calls, so reads see what
    /// the site itself wrote.
    /// </summary>
    protected async Task<T> WithDb<T>(Func<DalretorDbContext, Task<T>> work)
    {
        using var scope = Factory.Services.CreateScope();
        return await work(scope.ServiceProvider.GetRequiredService<DalretorDbContext>());
    }

    protected async Task<T> Save<T>(T row) where T : class
    {
        return await WithDb(async db =>
        {
            db.Add(row);
            await db.SaveChangesAsync();
            return row;
        });
    }

    /// <summary>A product, in a new category unless one is given.</summary>
    protected Task<Product> AddProduct(bool isActive = true, long? categoryId = null)
    {
        // Without a category id, the new ProductCategory is saved along with the product and its
        // generated key replaces the 0. With an id, Category stays null and that id is used.
        return Save(new Product
        {
            CategoryId = categoryId ?? 0,
            Category = categoryId == null ? new ProductCategory { CategoryName = "Category " + Guid.NewGuid() } : null,
            ProductName = "Product " + Guid.NewGuid(),
            ProductPrice = 12,
            Currency = "EUR",
            Size = "50",
            SizeUnit = "ml",
            ProductImage = "product.png",
            IsActive = isActive,
            CreatedAt = DateTime.Now
        });
    }

    /// <summary>
    /// Sends the fields as a URL-encoded form, as the site's pages post them.
    /// </summary>
    protected Task<HttpResponseMessage> Post(string url, params (string Name, string Value)[] fields)
    {
        return Client.PostAsync(url, new FormUrlEncodedContent(fields.Select(f => KeyValuePair.Create(f.Name, f.Value))));
    }

    protected static async Task<JsonElement> Json(HttpResponseMessage response)
    {
        // Reads the body as JSON whatever the HTTP status, so tests assert status codes separately
        // where they matter.
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }
}
