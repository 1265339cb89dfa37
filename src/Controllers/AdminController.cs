/*
 * Serves the admin area of the site: dashboard counts, product create and edit, product image
 * uploads, batches of random product codes, and the JSON feeds behind the listing tables. Page
 * actions only return views, while the AJAX actions read form or model data, write through the
 * shared DbContext and answer with a CommonResponse or a DataTables-shaped object. Images are
 * written to wwwroot/UploadedProductImages under a generated name, and only that name is stored on
 * the Product row. The code listing goes through a stored procedure that also supplies the total
 * row count.
 */
using AutoMapper;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using SqlParameter = Npgsql.NpgsqlParameter;
using Microsoft.EntityFrameworkCore;
using System.Security.Cryptography;
using VeldaLix.DbContexts;
using VeldaLix.Models;
using VeldaLix.ViewModels;
using VeldaLix.ViewModels.RequestModels;
using VeldaLix.ViewModels.ResponseModels;

namespace VeldaLix.Controllers
{
    /// <summary>
    /// Every dependency arrives through the constructor, and one DalretorDbContext instance is
    /// shared by all queries in a request.
    /// </summary>
    public class AdminController : Controller
    {
        private readonly ILogger<AdminController> _logger;
        private readonly DalretorDbContext _db;

        private readonly IWebHostEnvironment _webHostEnvironment;

        private readonly IMapper _mapper;

        /// <summary>
        /// Upload whitelist; both upload actions lower-case the extension before checking it, so
        /// ".PNG" matches ".png".
        /// </summary>
        private static readonly string[] _imageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".webp", ".bmp", ".avif" };

        public AdminController(ILogger<AdminController> logger, DalretorDbContext db,
             IWebHostEnvironment webHostEnvironment, IMapper mapper)
        {
            _logger = logger;
            _db = db;
            _webHostEnvironment = webHostEnvironment;
            _mapper = mapper;
        }

        /// <summary>
        /// The four counts are awaited one after another, because a single DbContext does not allow
        /// concurrent operations.
        /// </summary>
        public async Task<IActionResult> Index()
        {
            ViewBag.TotalProducts = await _db.Products.CountAsync();
            ViewBag.TotalCategories = await _db.ProductCategories.CountAsync();
            ViewBag.TotalCodes = await _db.ProductsRandomCodes.CountAsync();
            ViewBag.TotalInquiries = await _db.ContactDetails.CountAsync();
            return View();
        }

        public IActionResult AddProduct()
        {
            return View();
        }

        public IActionResult ProductDetailsList()
        {
            return View();
        }


        public IActionResult GenerateRandomCodes()
        {
            return View();
        }

        public IActionResult RandomCodesDetails()
        {
            return View();
        }

        /// <summary>
        /// Id comes in as text; a null Id converts to 0, and non-numeric text throws a
        /// FormatException that is not caught here.
        /// </summary>
        public async Task<IActionResult> EditProduct(string Id)
        {
            // The mapped view model prefills the edit form, and UpdateProduct later reads the same
            // fields back from the posted form.
            var item = await _db.Products.Where(x => x.ProductId == Convert.ToInt64(Id)).FirstOrDefaultAsync();

            if (item == null)
            {
                return NotFound();
            }
            var addProductModel = _mapper.Map<AddProductViewModel>(item);
            return View(addProductModel);
        }

        /// <summary>
        /// An empty table still yields HTTP 200; only the StatusCode inside the body says 404, so
        /// callers must check Status or StatusCode rather than the HTTP code.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetProductCategory()
        {
            var response = new CommonResponse<List<SelectedItems>>();
            try
            {
                var lsProdCategories = await _db.ProductCategories.ToListAsync();

                // Mapping happens only when rows exist, so Data stays unset in the not-found case.
                if (lsProdCategories.Count > 0)
                {
                    response.Data = _mapper.Map<List<SelectedItems>>(lsProdCategories);
                    response.Status = true;
                    response.StatusCode = 200;
                }
                else
                {
                    response.Status = false;
                    response.Message = "No categories found";
                    response.StatusCode = 404;
                }
                return Ok(response);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "GetProductCategory error");
                return BadRequest(response);
            }
        }

        /// <summary>
        /// Feeds a product dropdown for the chosen category, using the same 200-with-inner-404
        /// convention as GetProductCategory.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> GetProducts(int categoryId)
        {
            var response = new CommonResponse<List<SelectedItems>>();
            try
            {
                // Keeps every row not explicitly marked inactive, so products of other categories
                // and inactive products never reach the list.
                var lsProducts = await _db.Products.Where(x => x.CategoryId == categoryId && x.IsActive != false).ToListAsync();

                if (lsProducts.Count > 0)
                {
                    response.Data = _mapper.Map<List<SelectedItems>>(lsProducts);
                    response.Status = true;
                    response.StatusCode = 200;
                }
                else
                {
                    response.Status = false;
                    response.Message = "No products found";
                    response.StatusCode = 404;
                }
                return Ok(response);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "GetProducts error");
                return BadRequest(response);
            }
        }

        /// <summary>
        /// Reads raw multipart form fields rather than a bound model, so the field names used here
        /// must match those the page posts.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> SaveProductDetails()
        {
            var response = new CommonResponse<string>();
            try
            {
                string fileName = string.Empty;

                // Only the first uploaded file is used; any others are ignored, and without a file
                // ProductImage is stored as an empty string.
                if (Request.Form.Files.Count > 0)
                {
                    var file = Request.Form.Files[0];
                    // A file with no extension yields "", which is not in the whitelist, so it is
                    // rejected before anything touches the disk.
                    var extension = Path.GetExtension(file.FileName).ToLowerInvariant();
                    if (!_imageExtensions.Contains(extension))
                    {
                        response.Status = false;
                        response.Message = "Only image files can be uploaded";
                        return BadRequest(response);
                    }
                    // The client's file name is discarded; "N" gives 32 hex digits, so a stored
                    // name looks like 32 hex characters followed by ".png".
                    fileName = Guid.NewGuid().ToString("N") + extension;

                    // The folder is created on first upload, so a fresh deployment needs no manual
                    // setup.
                    string uploadsFolder = Path.Combine(_webHostEnvironment.WebRootPath, "UploadedProductImages");

                    if (!Directory.Exists(uploadsFolder))
                    {
                        Directory.CreateDirectory(uploadsFolder);
                    }

                    string filePath = Path.Combine(uploadsFolder, fileName);

                    using (var fileStream = new FileStream(filePath, FileMode.Create))
                    {
                        await file.CopyToAsync(fileStream);
                    }
                }

                // Price and category go through Convert.ToInt64, so a value such as "12.50" throws
                // and the catch block answers "Something went wrong".
                var productDetails = new Product()
                {
                    CategoryId = Convert.ToInt64(Request.Form["ProductCategory"]),
                    ProductName = Request.Form["ProductName"],
                    ProductPrice = Convert.ToInt64(Request.Form["Price"]),
                    Currency = Request.Form["Currency"],
                    Size = Request.Form["Size"],
                    SizeUnit = Request.Form["SizeUnit"],
                    ProductImage = fileName,
                    IsActive = true,
                    CreatedAt = DateTime.Now
                };

                _db.Products.Add(productDetails);
                await _db.SaveChangesAsync();

                response.Status = true;
                response.Message = "Product saved successfully";
                response.StatusCode = 201;

                return Ok(response);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "SaveProductDetails error");
                response.Status = false;
                response.Message = "Something went wrong";
                return BadRequest(response);
            }
        }

        /// <summary>
        /// The same multipart contract as SaveProductDetails, plus ProductId and ImageName.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> UpdateProduct()
        {
            var response = new CommonResponse<string>();
            try
            {
                // ImageName carries the current image name, so an edit without a new file keeps
                // the old picture; uploading a new file replaces the stored name.
                string fileName = Request.Form["ImageName"].ToString();

                if (Request.Form.Files.Count > 0)
                {
                    var file = Request.Form.Files[0];
                    var extension = Path.GetExtension(file.FileName).ToLowerInvariant();
                    if (!_imageExtensions.Contains(extension))
                    {
                        response.Status = false;
                        response.Message = "Only image files can be uploaded";
                        return BadRequest(response);
                    }
                    fileName = Guid.NewGuid().ToString("N") + extension;

                    string uploadsFolder = Path.Combine(_webHostEnvironment.WebRootPath, "UploadedProductImages");
                    if (!Directory.Exists(uploadsFolder))
                    {
                        Directory.CreateDirectory(uploadsFolder);
                    }

                    string filePath = Path.Combine(uploadsFolder, fileName);

                    using (var fileStream = new FileStream(filePath, FileMode.Create))
                    {
                        await file.CopyToAsync(fileStream);
                    }
                }

                // When the id is missing or unknown, NotFound is returned after any new image has
                // already been written.
                var productId = Convert.ToInt64(Request.Form["ProductId"]);
                var productDetails = await _db.Products.Where(x => x.ProductId == productId).FirstOrDefaultAsync();

                if (productDetails == null)
                {
                    return NotFound();
                }

                // CategoryId is not reassigned here, so a product keeps its category across edits.
                productDetails.ProductName = Request.Form["ProductName"];
                productDetails.ProductPrice = Convert.ToInt64(Request.Form["Price"]);
                productDetails.Currency = Request.Form["Currency"];
                productDetails.Size = Request.Form["Size"];
                productDetails.SizeUnit = Request.Form["SizeUnit"];
                // Every successful edit also sets IsActive back to true.
                productDetails.ProductImage = fileName;
                productDetails.IsActive = true;
                productDetails.ModifiedAt = DateTime.Now;

                _db.Products.Update(productDetails);
                await _db.SaveChangesAsync();

                response.Status = true;
                response.Message = "Product updated successfully";
                response.StatusCode = 200;

                return Ok(response);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "UpdateProduct error");
                response.Status = false;
                response.Message = "Something went wrong";
                return BadRequest(response);
            }
        }


        /// <summary>
        /// Each call inserts exactly 50 codes for one product and category in a single SaveChanges,
        /// and returns them so the page can show them at once.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> GenerateProductCodes(GenerateProductCodes productCodes)
        {
            var response = new CommonResponse<List<ProductsRandomCode>>();
            try
            {
                var codesList = new List<ProductsRandomCode>();

                // Each code is seven characters from CreateRandomCode; the loop does not compare
                // codes with each other or with stored ones.
                for (int i = 0; i < 50; i++)
                {
                    codesList.Add(new ProductsRandomCode
                    {
                        RandomCode = CreateRandomCode(7),
                        ProductId = productCodes.ProductId,
                        CategoryId = productCodes.CategoryId,
                        IsActive = true,
                        CreatedAt = DateTime.Now
                    });
                }

                await _db.ProductsRandomCodes.AddRangeAsync(codesList);
                await _db.SaveChangesAsync();

                response.Status = true;
                response.Data = codesList;
                response.Message = "50 codes generated successfully";
                response.StatusCode = 201;

                return Ok(response);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "GenerateProductCodes error");
                response.Status = false;
                response.Message = "Something went wrong";
                return BadRequest(response);
            }
        }

        /// <summary>
        /// Answers a DataTables server-side request: draw is echoed back so the grid can match
        /// replies to requests.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetProductCodesDetails(DataFilterOptions dataFilter)
        {
            // Paging, search and sort values come from the raw request via DataTableLoadView,
            // overriding any values bound into dataFilter.
            var tableLoad = new DataTableLoadView().LoadData(HttpContext);

            try
            {
                // Date range and UserID are left as bound from the request; GetRandomProductsCodes
                // turns nulls into empty strings.
                dataFilter.PageSize = tableLoad.PageSize;
                dataFilter.Start = tableLoad.Start;
                dataFilter.Skip = tableLoad.Skip;
                dataFilter.SearchValue = tableLoad.SearchValue;
                dataFilter.SortColumn = tableLoad.SortColumn;
                dataFilter.SortColumnDirection = tableLoad.SortColumnDirection;

                var codeRecords = await GetRandomProductsCodes(dataFilter);


                // The total is read from TotalRecords on the first row, so the procedure must
                // repeat the full count on each row; for example, 120 matches with a page size of
                // 10 gives 10 rows, each carrying 120.
                var count = codeRecords?.Count > 0 ? (int)codeRecords[0].TotalRecords.GetValueOrDefault() : 0;
                if (codeRecords == null || count == 0)
                {
                    return Json(new
                    {
                        draw = tableLoad.Draw,
                        recordsFiltered = 0,
                        recordsTotal = 0,
                        data = new List<GetProductCodes>()
                    });
                }
                // A DataTables page size of -1 means "all rows"; it is replaced by the total
                // count.
                if (tableLoad.PageSize == -1)
                {
                    tableLoad.PageSize = count;
                }

                return Json(new
                {
                    draw = tableLoad.Draw,
                    recordsFiltered = count,
                    recordsTotal = count,
                    data = codeRecords
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "GetProductCodesDetails error");
                return Json(new
                {
                    draw = tableLoad.Draw,
                    recordsFiltered = 0,
                    recordsTotal = 0,
                    data = new List<GetProductCodes>()
                });
            }
        }

        /// <summary>
        /// Loads every product with its category and returns the whole set, so recordsFiltered and
        /// recordsTotal are both the full row count.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetProductDetails(DataFilterOptions dataFilter)
        {
            var tableLoad = new DataTableLoadView().LoadData(HttpContext);

            try
            {
                // Include pulls in the category in the same query so that CategoryName can be
                // filled without a lookup per row.
                var dataList = await _db.Products.Include(p => p.Category).ToListAsync();

                var count = dataList.Count;

                if (count == 0)
                {
                    return Json(new
                    {
                        draw = tableLoad.Draw,
                        recordsFiltered = 0,
                        recordsTotal = 0,
                        data = new List<object>()
                    });
                }

                if (tableLoad.PageSize == -1)
                {
                    tableLoad.PageSize = count;
                }

                // Projects to an anonymous shape so that the Category navigation object is not
                // serialized; a product without a category gets an empty CategoryName.
                var data = dataList.Select(p => new
                {
                    p.ProductId,
                    p.ProductName,
                    p.ProductPrice,
                    p.Size,
                    p.SizeUnit,
                    p.Currency,
                    p.ProductImage,
                    p.IsActive,
                    p.CategoryId,
                    CategoryName = p.Category != null ? p.Category.CategoryName : ""
                }).ToList();

                return Json(new
                {
                    draw = tableLoad.Draw,
                    recordsFiltered = count,
                    recordsTotal = count,
                    data = data
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "GetProductDetails error");
                return Json(new
                {
                    draw = tableLoad.Draw,
                    recordsFiltered = 0,
                    recordsTotal = 0,
                    data = new List<object>()
                });
            }
        }

        /// <summary>
        /// Newest inquiries come first because of the descending CreatedAt sort.
        /// </summary>
        public async Task<IActionResult> Inquiries()
        {
            ViewData["PageTitle"] = "Inquiries";
            ViewData["PageSub"] = "Messages received from website";
            var lsInquiries = await _db.ContactDetails.OrderByDescending(x => x.CreatedAt).ToListAsync();
            return View(lsInquiries);
        }

        /// <summary>
        /// Nulls become neutral values before reaching the procedure: empty strings for text, page
        /// size 10, and 0 for Start and Skip.
        /// </summary>
        private async Task<List<GetProductCodes>> GetRandomProductsCodes(DataFilterOptions f)
        {
            // All values travel as Npgsql parameters (aliased as SqlParameter) rather than being
            // spliced into the command text.
            return await _db.GetProductCodeResults
        .FromSqlRaw("EXECUTE usp_ProductsCodeRecords @SortColumn, @SortColumnDirection, @SearchValue, @PageSize, @Start, @Skip, @StartDate, @EndDate, @UserId",
            new SqlParameter("@SortColumn", f.SortColumn ?? ""),
            new SqlParameter("@SortColumnDirection", f.SortColumnDirection ?? ""),
            new SqlParameter("@SearchValue", f.SearchValue ?? ""),
            new SqlParameter("@PageSize", f.PageSize ?? 10),
            new SqlParameter("@Start", f.Start ?? 0),
            new SqlParameter("@Skip", f.Skip ?? 0),
            new SqlParameter("@StartDate", f.StartDate ?? ""),
            new SqlParameter("@EndDate", f.EndDate ?? ""),
            new SqlParameter("@UserId", f.UserID ?? ""))
        .ToListAsync();
        }

        /// <summary>
        /// The layout fills indexes 0 to 6, so length must be at least 7 to avoid an
        /// IndexOutOfRangeException, and anything above 7 leaves trailing '\0' characters.
        /// </summary>
        private static string CreateRandomCode(int length)
        {
            // The capital set omits 'I' and the lowercase set omits 'l', so each set has 25
            // letters; the pool gives 25 × 25⁴ × 6 × 10 = 585,937,500 possible codes.
            var alphabetCap = "ABCDEFGHJKLMNOPQRSTUVWXYZ";
            var alphabet = "abcdefghijkmnopqrstuvwxyz";
            var numberList = "0123456789";
            var specialChar = "@#$%&?";
            var code = new char[length];
            // RandomNumberGenerator.GetInt32 returns a cryptographic random index in [0, length),
            // so every character in a set is equally likely.
            code[0] = alphabetCap[RandomNumberGenerator.GetInt32(alphabetCap.Length)];
            for (var i = 1; i < 5; i++)
                code[i] = alphabet[RandomNumberGenerator.GetInt32(alphabet.Length)];
            // A finished code always has the form capital, four lowercase, symbol, digit, for
            // example "Kbfmr#7".
            code[5] = specialChar[RandomNumberGenerator.GetInt32(specialChar.Length)];
            code[6] = numberList[RandomNumberGenerator.GetInt32(numberList.Length)];
            return new string(code);
        }
    }
}
