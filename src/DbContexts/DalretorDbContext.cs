/*
 * Entity Framework Core context for the site's PostgreSQL store. It exposes products, categories,
 * generated codes and contact messages as sets, and maps every DateTime property to a timestamp
 * column without a time zone.
 */
using Microsoft.EntityFrameworkCore;
using VeldaLix.Models;

namespace VeldaLix.DbContexts;

public class DalretorDbContext : DbContext
{
    public DalretorDbContext(DbContextOptions<DalretorDbContext> options) : base(options)
    {
    }

    public DbSet<Product> Products => Set<Product>();
    public DbSet<ProductCategory> ProductCategories => Set<ProductCategory>();
    public DbSet<ProductsRandomCode> ProductsRandomCodes => Set<ProductsRandomCode>();
    public DbSet<ContactDetail> ContactDetails => Set<ContactDetail>();
    public DbSet<GetProductCodes> GetProductCodeResults => Set<GetProductCodes>();

    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        // The controllers store DateTime.Now (local time), which PostgreSQL keeps in timestamp columns.
        configurationBuilder.Properties<DateTime>().HaveColumnType("timestamp without time zone");
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Keyless and mapped to no table or view, so these rows can only come from raw SQL
        // queries, and the model creates no table for them.
        modelBuilder.Entity<GetProductCodes>().HasNoKey().ToView(null);
    }
}
