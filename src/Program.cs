/*
 * Wires up the MVC site: Serilog console logging, controllers with views, the PostgreSQL context
 * from the DalretorDb connection string with an ExecuteProcedureInterceptor on every context, and
 * AutoMapper with MapperProfile.
 */
using Microsoft.EntityFrameworkCore;
using Serilog;
using VeldaLix.AutoMapper;
using VeldaLix.DbContexts;
using VeldaLix.Stubs;

var builder = WebApplication.CreateBuilder(args);

builder.Host.UseSerilog((context, logger) => logger.WriteTo.Console());
builder.Services.AddControllersWithViews();
builder.Services.AddDbContext<DalretorDbContext>(options => options
    .UseNpgsql(builder.Configuration.GetConnectionString("DalretorDb"))
    .AddInterceptors(new ExecuteProcedureInterceptor()));
builder.Services.AddAutoMapper(config => config.AddProfile<MapperProfile>());

var app = builder.Build();

// Unhandled exceptions re-run the request at /Home/Error.
app.UseExceptionHandler("/Home/Error");
app.UseStaticFiles();
app.UseRouting();
app.MapControllerRoute(name: "default", pattern: "{controller=Home}/{action=Index}/{id?}");

app.Run();
