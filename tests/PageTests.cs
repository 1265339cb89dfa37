/*
 * Integration tests for the HTML pages, which check the rendered markup with plain string and
 * regex matches. They share the SiteTests base and seed rows with unique names, so each assertion
 * looks for its own rows among whatever the database already holds.
 */
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc.Testing;
using VeldaLix.Models;

namespace VeldaLix.Tests;

public class PageTests(WebApplicationFactory<Program> factory) : SiteTests(factory)
{
    [Fact]
    public async Task HomeShowsCategoriesAndOnlyActiveProducts()
    {
        var active = await AddProduct();
        var inactive = await AddProduct(false, active.CategoryId);
        var html = await Client.GetStringAsync("/");
        // The category link must render as the LoadAllProductsByCategory path with the id,
        // followed directly by the category name as link text.
        Assert.Contains($"/Home/LoadAllProductsByCategory/{active.CategoryId}\">{active.Category!.CategoryName}", html);
        Assert.Contains(active.ProductName!, html);
        Assert.DoesNotContain(inactive.ProductName!, html);
    }

    [Fact]
    public async Task CategoryPageShowsActiveProductWithImagePath()
    {
        var product = await AddProduct();
        var html = await Client.GetStringAsync("/Home/LoadAllProductsByCategory/" + product.CategoryId);
        Assert.Contains(product.ProductName!, html);
        Assert.Contains("src=\"/UploadedProductImages/product.png\"", html);
    }

    [Fact]
    public async Task VerifyProductTellsStoredCodeFromUnknown()
    {
        var product = await AddProduct();
        // Any stored string serves as a code here. The page must say genuine and name the product
        // for a stored code, and say not recognised for any other input.
        var code = await Save(new ProductsRandomCode { RandomCode = Guid.NewGuid().ToString(), ProductId = product.ProductId, CategoryId = product.CategoryId });
        var html = await (await Post("/Home/VerifyProduct", ("productCode", code.RandomCode!))).Content.ReadAsStringAsync();
        Assert.Contains("genuine", html);
        Assert.Contains(product.ProductName!, html);

        html = await (await Post("/Home/VerifyProduct", ("productCode", "unknown"))).Content.ReadAsStringAsync();
        Assert.Contains("not recognised", html);
    }

    [Fact]
    public async Task DashboardCountsRise()
    {
        // Counts are read before and after, so rows from other tests do not matter; serial
        // running, set in SiteTests, keeps each difference at exactly one.
        var before = await Counts();
        await AddProduct();
        // A contact post with only a message still has to count as one more inquiry.
        await Post("/Home/SaveContactUs", ("message", "Counted"));
        var after = await Counts();
        Assert.Equal((before.Products + 1, before.Inquiries + 1), (after.Products, after.Inquiries));
    }

    private async Task<(int Products, int Inquiries)> Counts()
    {
        var html = await Client.GetStringAsync("/Admin");
        // Takes the digits between the element with that id and the next tag. If the element is
        // missing, the match is empty and int.Parse throws, which fails the test.
        int Count(string id) => int.Parse(Regex.Match(html, $"id=\"{id}\">(\\d+)<").Groups[1].Value);
        return (Count("TotalProducts"), Count("TotalInquiries"));
    }

    [Fact]
    public async Task EditProductShowsValuesElseNotFound()
    {
        var product = await AddProduct();
        var html = await Client.GetStringAsync("/Admin/EditProduct/" + product.ProductId);
        Assert.Contains($"name=\"ProductId\" value=\"{product.ProductId}\"", html);
        Assert.Contains($"name=\"ProductName\" value=\"{product.ProductName}\"", html);
        // The edit form carries the stored image name in ImageName, the field UpdateProduct keeps
        // when no file is uploaded.
        Assert.Contains("name=\"ImageName\" value=\"product.png\"", html);
        Assert.Equal(HttpStatusCode.NotFound, (await Client.GetAsync("/Admin/EditProduct/0")).StatusCode);
    }

    [Fact]
    public async Task InquiriesListsNewestFirst()
    {
        // The newer inquiry is saved first, so newest-first order has to come from CreatedAt, not
        // insertion order. InRange also fails if either message is missing.
        var newer = await Save(new ContactDetail { Message = "Newer " + Guid.NewGuid(), CreatedAt = DateTime.Now });
        var older = await Save(new ContactDetail { Message = "Older " + Guid.NewGuid(), CreatedAt = DateTime.Now.AddMinutes(-1) });
        var html = await Client.GetStringAsync("/Admin/Inquiries");
        Assert.InRange(html.IndexOf(newer.Message!), 0, html.IndexOf(older.Message!));
    }

    [Fact]
    public async Task OtherPagesOpen()
    {
        // These pages are only checked for HTTP 200.
        foreach (var url in new[] { "/Home/ProductCategories", "/Home/AuthenticateProduct", "/Home/ContactUS", "/Home/AboutUS",
            "/Home/Error", "/Admin/AddProduct", "/Admin/ProductDetailsList", "/Admin/GenerateRandomCodes", "/Admin/RandomCodesDetails" })
        {
            Assert.Equal(HttpStatusCode.OK, (await Client.GetAsync(url)).StatusCode);
        }
    }
}
