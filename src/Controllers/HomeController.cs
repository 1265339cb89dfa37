/*
 * Serves the public storefront. It renders pages and partials that list categories and active
 * products, returns a product as JSON, checks a product's authenticity by its random code, and
 * stores contact-form submissions. Each action queries DalretorDbContext directly. Several actions
 * rewrite ProductImage from a stored file name into a path under /UploadedProductImages/ on the
 * loaded entities before rendering.
 */
using System.Diagnostics;
using System.Net.Http.Headers;
using AutoMapper;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Serilog;
using VeldaLix.DbContexts;
using VeldaLix.Models;
using VeldaLix.ViewModels;
using VeldaLix.ViewModels.RequestModels;
using VeldaLix.ViewModels.ResponseModels;

namespace VeldaLix.Controllers;

public class HomeController : Controller
{
    private readonly ILogger<HomeController> _logger;
    private readonly DalretorDbContext _db;
    private readonly IWebHostEnvironment _webHostEnvironment;
    private readonly IMapper _mapper;
    private readonly IConfiguration _configuration;

    public HomeController(ILogger<HomeController> logger, DalretorDbContext db,
        IWebHostEnvironment webHostEnvironment, IMapper mapper, IConfiguration configuration)
    {
        _logger = logger;
        _db = db;
        _webHostEnvironment = webHostEnvironment;
        _mapper = mapper;
        _configuration = configuration;
    }


    public async Task<IActionResult> Index()
    {
        var categories = await _db.ProductCategories.ToListAsync();
        // Only products whose IsActive is true are listed, and Include loads each product's
        // Category in the same query. The view receives both lists through ViewBag rather than as
        // a model.
        var products = await _db.Products.Include(p => p.Category).Where(p => p.IsActive == true).ToListAsync();
        ViewBag.Categories = categories;
        ViewBag.Products = products;
        return View();
    }

    public async Task<IActionResult> LoadAllProductsByCategory(int id)
    {
        var products = await _db.Products.Where(x => x.CategoryId == id && x.IsActive == true).ToListAsync();
        // The image prefix is applied in memory only, and no SaveChanges follows, so stored values
        // stay bare file names. Products without an image keep their empty or null value.
        products.ForEach(x =>
        {
            if (!string.IsNullOrEmpty(x.ProductImage))
            {
                x.ProductImage = "/UploadedProductImages/" + x.ProductImage;
            }
        });
        return View(products);
    }

    public async Task<IActionResult> LoadAllProductCategories()
    {
        var categories = await _db.ProductCategories.ToListAsync();
        return PartialView("_ViewProductCategories", categories);
    }

    public async Task<IActionResult> ProductInfo(long id)
    {
        // Unlike the listing actions, this lookup has no IsActive filter, so an inactive product
        // is still returned. A missing id yields 404.
        var product = await _db.Products.Where(x => x.ProductId == id).FirstOrDefaultAsync();
        if (product == null) return NotFound();
        if (!string.IsNullOrEmpty(product.ProductImage))
            product.ProductImage = "/UploadedProductImages/" + product.ProductImage;

        return Json(product);
    }

    public IActionResult AuthenticateProduct()
    {
        return View();
    }

    [HttpPost]
    public async Task<IActionResult> VerifyProduct(string productCode)
    {
        // The submitted code must match RandomCode exactly.
        var codeRecord = await _db.ProductsRandomCodes
            .Where(x => x.RandomCode == productCode)
            .FirstOrDefaultAsync();

        // An unknown code renders the unverified partial with an empty Product.
        if (codeRecord == null)
        {
            return PartialView("_UnverifiedProduct", new Product());
        }

        var product = await _db.Products
            .Where(x => x.ProductId == codeRecord.ProductId)
            .FirstOrDefaultAsync();

        if (product != null && !string.IsNullOrEmpty(product.ProductImage))
        {
            product.ProductImage = "/UploadedProductImages/" + product.ProductImage;
        }

        // If the code exists but its product row does not, the details partial still renders,
        // using an empty Product.
        return PartialView("_ViewProductDetails", product ?? new Product());
    }

    [HttpPost]
    public async Task<IActionResult> SaveContactUs()
    {
        CommonResponse<string> response = new CommonResponse<string>();
        try
        {
            // Fields are read by form key rather than through model binding. CreatedAt uses local
            // server time.
            var contact = new ContactDetail
            {
                Name = Request.Form["name"],
                Email = Request.Form["email"],
                Mobile = Request.Form["phone"],
                Message = Request.Form["message"],
                IsActive = true,
                CreatedAt = DateTime.Now
            };
            _db.ContactDetails.Add(contact);
            await _db.SaveChangesAsync();
            response.Status = true;
            response.Message = "Details saved successfully";
            response.StatusCode = 201;
            // On success the HTTP status is 200, while the body reports StatusCode 201. On failure
            // the HTTP status is 400, while the body reports 500.
            return Ok(response);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "SaveContactUs error");
            response.Status = false;
            response.Message = "Something went wrong";
            response.StatusCode = 500;
            return BadRequest(response);
        }
    }

    public IActionResult AboutUS()
    {
        return View();
    }

    public IActionResult ContactUS()
    {
        return View();
    }

    public IActionResult ProductCategories()
    {
        // Renders the same partial as LoadAllProductCategories, but passes no model.
        return PartialView("_ViewProductCategories");
    }

    public IActionResult Error()
    {
        // Uses the current Activity id when one exists, and otherwise falls back to the request's
        // TraceIdentifier.
        return View(new ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier });
    }
}
