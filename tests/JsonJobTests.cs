/*
 * Integration tests for the site's JSON actions, run over HTTP against the real database through
 * the SiteTests base. Each test seeds its own rows with Guid-based names, so rows left in the
 * database from earlier runs do not disturb its assertions. Each test then posts forms the way the
 * pages do and checks both the JSON envelope and what landed in the database or on disk. Small
 * helpers build the multipart product form, save a product, generate codes and query the codes
 * table, and later tests reuse them.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using VeldaLix.Models;

namespace VeldaLix.Tests;

public class JsonJobTests(WebApplicationFactory<Program> factory) : SiteTests(factory)
{
    [Fact]
    public async Task GetProductCategoryListsCategoriesAsItems()
    {
        // The list holds every category in the database, so the test finds the new one by id and
        // name instead of counting items.
        var product = await AddProduct();
        var body = await Client.GetFromJsonAsync<JsonElement>("/Admin/GetProductCategory");
        Assert.Contains(body.GetProperty("data").EnumerateArray(), item =>
            item.GetProperty("itemCode").GetInt64() == product.CategoryId
            && item.GetProperty("itemName").GetString() == product.Category!.CategoryName);
    }

    [Fact]
    public async Task GetProductsGivesActiveProductsOfCategoryElseNotFound()
    {
        var active = await AddProduct();
        // An inactive product in the same category must be left out, which is why exactly one item
        // is expected.
        await AddProduct(false, active.CategoryId);
        var body = await Json(await Post("/Admin/GetProducts", ("categoryId", active.CategoryId.ToString())));
        var item = Assert.Single(body.GetProperty("data").EnumerateArray());
        Assert.Equal((active.ProductId, active.ProductName), (item.GetProperty("itemCode").GetInt64(), item.GetProperty("itemName").GetString()));

        // A category with no products gives status false and statusCode 404 inside the JSON body;
        // the HTTP status itself is not checked here.
        var empty = await Save(new ProductCategory { CategoryName = "Empty" });
        body = await Json(await Post("/Admin/GetProducts", ("categoryId", empty.CategoryId.ToString())));
        Assert.False(body.GetProperty("status").GetBoolean());
        Assert.Equal(404, body.GetProperty("statusCode").GetInt32());
    }

    /// <summary>
    /// Appends fixed Price 15, Currency USD, Size 100 and SizeUnit g after the given fields, so the
    /// save and update tests can assert those values on the stored row.
    /// </summary>
    private static MultipartFormDataContent ProductForm(params (string Name, string Value)[] fields)
    {
        var form = new MultipartFormDataContent();
        foreach (var (name, value) in fields.Concat([("Price", "15"), ("Currency", "USD"), ("Size", "100"), ("SizeUnit", "g")]))
        {
            form.Add(new StringContent(value), name);
        }
        return form;
    }

    private async Task<HttpResponseMessage> SaveProduct(long categoryId, string name, string imageName, byte[] image)
    {
        // The category id travels in a field named ProductCategory and the image in a file part
        // named image; only the file name and bytes vary between calls.
        var form = ProductForm(("ProductCategory", categoryId.ToString()), ("ProductName", name));
        form.Add(new ByteArrayContent(image), "image", imageName);
        return await Client.PostAsync("/Admin/SaveProductDetails", form);
    }

    [Fact]
    public async Task SaveProductDetailsStoresProductAndImageElseRefusesNonImage()
    {
        var categoryId = (await AddProduct()).CategoryId;
        var name = "Saved " + Guid.NewGuid();
        var body = await Json(await SaveProduct(categoryId, name, "photo.png", [1, 2, 3]));
        // The first product's file can still hold 1, 2, 3 after this second upload only if each
        // save writes to its own file name.
        await SaveProduct(categoryId, name + " other", "photo.png", [4, 5, 6]);

        // Besides 201 in the body, the stored row must carry the ProductForm values and IsActive
        // true, which the action sets on its own.
        Assert.Equal(201, body.GetProperty("statusCode").GetInt32());
        var saved = await WithDb(db => db.Products.SingleAsync(p => p.ProductName == name));
        Assert.Equal((categoryId, 15L, "USD", "100", "g", true),
            (saved.CategoryId, saved.ProductPrice, saved.Currency, saved.Size, saved.SizeUnit, saved.IsActive));
        // Images are expected in UploadedProductImages under the web root, with ProductImage
        // holding only the file name. The files are deleted because they live outside the
        // database.
        var folder = Path.Combine(Factory.Services.GetRequiredService<IWebHostEnvironment>().WebRootPath, "UploadedProductImages");
        Assert.Equal([1, 2, 3], await File.ReadAllBytesAsync(Path.Combine(folder, saved.ProductImage!)));
        var other = await WithDb(db => db.Products.SingleAsync(p => p.ProductName == name + " other"));
        Assert.Equal([4, 5, 6], await File.ReadAllBytesAsync(Path.Combine(folder, other.ProductImage!)));
        File.Delete(Path.Combine(folder, saved.ProductImage!));
        File.Delete(Path.Combine(folder, other.ProductImage!));

        // The accepted .png bytes are no real image either, so refusing notes.txt with HTTP 400
        // and no saved row shows the check goes by the file name.
        var refused = await SaveProduct(categoryId, name + " notes", "notes.txt", [1]);
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        Assert.False(await WithDb(db => db.Products.AnyAsync(p => p.ProductName == name + " notes")));
    }

    [Fact]
    public async Task UpdateProductChangesFieldsKeepsImageElseRefusesNonImageOrNotFound()
    {
        var product = await AddProduct();
        // No image part is sent, only ImageName, and the stored ProductImage must keep that name,
        // so an update without an upload keeps the existing image.
        var form = ProductForm(("ProductId", product.ProductId.ToString()), ("ProductName", "Renamed"), ("ImageName", "product.png"));
        var body = await Json(await Client.PostAsync("/Admin/UpdateProduct", form));

        Assert.True(body.GetProperty("status").GetBoolean());
        var saved = await WithDb(db => db.Products.SingleAsync(p => p.ProductId == product.ProductId));
        Assert.Equal(("Renamed", 15L, "USD", "100", "g", "product.png"),
            (saved.ProductName, saved.ProductPrice, saved.Currency, saved.Size, saved.SizeUnit, saved.ProductImage));
        Assert.NotNull(saved.ModifiedAt);

        // A non-image upload gets HTTP 400 and leaves the earlier rename in place, so the check
        // runs before anything is saved.
        form = ProductForm(("ProductId", product.ProductId.ToString()), ("ProductName", "Not saved"));
        form.Add(new ByteArrayContent([1]), "image", "notes.txt");
        Assert.Equal(HttpStatusCode.BadRequest, (await Client.PostAsync("/Admin/UpdateProduct", form)).StatusCode);
        Assert.Equal("Renamed", (await WithDb(db => db.Products.SingleAsync(p => p.ProductId == product.ProductId))).ProductName);

        // Id 0 matches no stored product; unlike GetProducts, this action answers with a real HTTP
        // 404 status.
        var missing = await Client.PostAsync("/Admin/UpdateProduct", ProductForm(("ProductId", "0"), ("ProductName", "None")));
        Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
    }

    /// <summary>
    /// Posts the product and category ids and returns the randomCode of each item in the reply's
    /// data array.
    /// </summary>
    private async Task<List<string>> GenerateCodes(Product product)
    {
        var body = await Json(await Post("/Admin/GenerateProductCodes",
            ("ProductId", product.ProductId.ToString()), ("CategoryId", product.CategoryId.ToString())));
        return body.GetProperty("data").EnumerateArray().Select(c => c.GetProperty("randomCode").GetString()!).ToList();
    }

    [Fact]
    public async Task GenerateProductCodesStoresFiftyCodesOfTheGivenShape()
    {
        var product = await AddProduct();
        var codes = await GenerateCodes(product);

        // The reply must list exactly the 50 codes stored for this product, in any order. Each
        // code is one capital letter, four lower-case letters, one of @#$%& or ?, and a digit, for
        // example Abcde#7.
        var stored = await WithDb(db => db.ProductsRandomCodes.Where(c => c.ProductId == product.ProductId).Select(c => c.RandomCode!).ToListAsync());
        Assert.Equal(50, stored.Count);
        Assert.Equal(codes.Order(), stored.Order());
        Assert.All(stored, code => Assert.Matches("^[A-Z][a-z]{4}[@#$%&?][0-9]$", code));
    }

    /// <summary>
    /// Sorts by column 1, which the posted column names make RandomCode, and returns recordsTotal
    /// with the codes on the page. A length of -1 asks for every matching row, as the 50-of-50
    /// check shows.
    /// </summary>
    private async Task<(int Total, List<string> Codes)> CodesTable(string search, int start, int length, string direction)
    {
        var body = await Json(await Post("/Admin/GetProductCodesDetails", ("draw", "1"), ("start", start.ToString()),
            ("length", length.ToString()), ("search[value]", search), ("order[0][column]", "1"),
            ("order[0][dir]", direction), ("columns[0][name]", "ProductName"), ("columns[1][name]", "RandomCode")));
        var codes = body.GetProperty("data").EnumerateArray().Select(c => c.GetProperty("randomCode").GetString()!).ToList();
        return (body.GetProperty("recordsTotal").GetInt32(), codes);
    }

    [Fact]
    public async Task GetProductCodesDetailsSearchesSortsAndPages()
    {
        var product = await AddProduct();
        var codes = await GenerateCodes(product);
        // Codes of a second product exist too, so the search on the first product's name must
        // filter them out.
        await GenerateCodes(await AddProduct());

        var ascending = await CodesTable(product.ProductName!, 0, -1, "asc");
        Assert.Equal((50, 50), (ascending.Total, ascending.Codes.Count));
        Assert.Equal(codes.Order(), ascending.Codes.Order());
        // The upper-cased name must still find all 50 codes, so the search ignores case, and
        // descending order must be the exact reverse of ascending.
        var descending = await CodesTable(product.ProductName!.ToUpperInvariant(), 0, -1, "desc");
        Assert.Equal(Enumerable.Reverse(ascending.Codes), descending.Codes);
        // start 10 with length 5 must give ascending rows 11 to 15. recordsTotal stays 50, the
        // count of search matches, not of the page and not of every code in the table.
        var page = await CodesTable(product.ProductName, 10, 5, "asc");
        Assert.Equal(50, page.Total);
        Assert.Equal(ascending.Codes.Skip(10).Take(5), page.Codes);
    }

    [Fact]
    public async Task GetProductDetailsListsProductsWithCategoryName()
    {
        // An inactive product must still appear, so this admin listing does not filter on
        // IsActive; only draw is posted, with no paging fields.
        var product = await AddProduct(false);
        var body = await Json(await Post("/Admin/GetProductDetails", ("draw", "1")));
        var row = body.GetProperty("data").EnumerateArray().Single(p => p.GetProperty("productId").GetInt64() == product.ProductId);
        Assert.Equal(product.Category!.CategoryName, row.GetProperty("categoryName").GetString());
    }

    [Fact]
    public async Task ProductInfoGivesProductWithImagePathElseNotFound()
    {
        // ProductImage comes back as a site path under /UploadedProductImages, not the bare stored
        // name. The lookup also works for an inactive product, and id 0 gives HTTP 404.
        var product = await AddProduct(false);
        var body = await Client.GetFromJsonAsync<JsonElement>("/Home/ProductInfo/" + product.ProductId);
        Assert.Equal(product.ProductName, body.GetProperty("productName").GetString());
        Assert.Equal("/UploadedProductImages/product.png", body.GetProperty("productImage").GetString());
        Assert.Equal(HttpStatusCode.NotFound, (await Client.GetAsync("/Home/ProductInfo/0")).StatusCode);
    }

    [Fact]
    public async Task SaveContactUsStoresMessage()
    {
        var message = "Hello " + Guid.NewGuid();
        // The posted phone field is expected back as Mobile on the stored row.
        var body = await Json(await Post("/Home/SaveContactUs", ("name", "Ann"), ("email", "ann@example.com"), ("phone", "555"), ("message", message)));
        Assert.Equal(201, body.GetProperty("statusCode").GetInt32());
        var saved = await WithDb(db => db.ContactDetails.SingleAsync(c => c.Message == message));
        Assert.Equal(("Ann", "ann@example.com", "555"), (saved.Name, saved.Email, saved.Mobile));
    }
}
