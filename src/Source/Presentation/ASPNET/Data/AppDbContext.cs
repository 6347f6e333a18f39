/*
 * Declares the entity classes and the EF Core context that stores them. IEntity gives each type an
 * integer key that the generic endpoints use to list, find, update and delete rows. INumbered
 * marks contacts that receive a readable number after they are inserted. The context exposes one
 * set per entity, seeds fixed vendor and lead rows, and always loads a contact's parent with it.
 */
using Microsoft.EntityFrameworkCore;

namespace ASPNET.Data;

/// <summary>
/// The generic endpoints order lists by Id and use it to find and delete rows, so every entity
/// exposed through them must implement this.
/// </summary>
public interface IEntity
{
    int Id { get; set; }
}

/// <summary>
/// Number is filled in after insert from the generated Id, and updates keep the stored value rather
/// than the one a client sends.
/// </summary>
public interface INumbered
{
    string? Number { get; set; }
}

public class VendorGroup : IEntity
{
    public int Id { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
}

public class Vendor : IEntity
{
    public int Id { get; set; }
    public string? Name { get; set; }
}

public class VendorContact : IEntity, INumbered
{
    public int Id { get; set; }
    public string? Number { get; set; }
    public string? Name { get; set; }
    public string? PhoneNumber { get; set; }
    public string? EmailAddress { get; set; }
    public string? JobTitle { get; set; }
    /// <summary>
    /// Foreign key to Vendor; the seeded vendors give valid values 1 to 3 in a fresh database.
    /// </summary>
    public int VendorId { get; set; }
    public Vendor? Vendor { get; set; }
    public string? Description { get; set; }
}

public class Lead : IEntity
{
    public int Id { get; set; }
    public string? Name { get; set; }
}

public class LeadContact : IEntity, INumbered
{
    public int Id { get; set; }
    public int LeadId { get; set; }
    public Lead? Lead { get; set; }
    public string? Number { get; set; }
    public string? FullName { get; set; }
    public string? Description { get; set; }
    public string? AddressStreet { get; set; }
    public string? AddressCity { get; set; }
    public string? AddressState { get; set; }
    public string? AddressZipCode { get; set; }
    public string? AddressCountry { get; set; }
    public string? MobileNumber { get; set; }
    public string? PhoneNumber { get; set; }
    public string? FaxNumber { get; set; }
    public string? Email { get; set; }
    public string? Website { get; set; }
    public string? WhatsApp { get; set; }
    public string? LinkedIn { get; set; }
    public string? Facebook { get; set; }
    public string? Twitter { get; set; }
    public string? Instagram { get; set; }
}

public class AppDbContext(DbContextOptions<AppDbContext> options) : DbContext(options)
{
    public DbSet<VendorGroup> VendorGroups => Set<VendorGroup>();
    public DbSet<Vendor> Vendors => Set<Vendor>();
    public DbSet<VendorContact> VendorContacts => Set<VendorContact>();
    public DbSet<Lead> Leads => Set<Lead>();
    public DbSet<LeadContact> LeadContacts => Set<LeadContact>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Seed rows need explicit keys, and EnsureCreated inserts them only when it builds a new
        // database.
        modelBuilder.Entity<Vendor>().HasData(
            new Vendor { Id = 1, Name = "Acme Supplies" },
            new Vendor { Id = 2, Name = "Globex Trading" },
            new Vendor { Id = 3, Name = "Initech Parts" });
        modelBuilder.Entity<Lead>().HasData(
            new Lead { Id = 1, Name = "Northwind Retail" },
            new Lead { Id = 2, Name = "Contoso Foods" },
            new Lead { Id = 3, Name = "Fabrikam Homes" });
        // AutoInclude makes every VendorContact query join its Vendor, so the list endpoint
        // returns the parent without an explicit Include; LeadContact gets the same treatment
        // below.
        modelBuilder.Entity<VendorContact>().Navigation(x => x.Vendor).AutoInclude();
        modelBuilder.Entity<LeadContact>().Navigation(x => x.Lead).AutoInclude();
    }
}
