/*
 * Starts the web app: Razor Pages under a custom root, a SQLite-backed context, and JSON endpoints
 * under /api/{TypeName}. The schema and seed rows are created at startup before any request runs.
 * MapList gives a read-only ordered list, and MapCrud adds create, update and delete on top of the
 * same route group. Numbered contact types also get a prefix for their generated numbers.
 */
using ASPNET.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.FileProviders;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
builder.Services.AddRazorPages(o => o.RootDirectory = "/FrontEnd/Pages");
builder.Services.AddDbContext<AppDbContext>(o => o.UseSqlite(builder.Configuration.GetConnectionString("Default")));

var app = builder.Build();
// The context is scoped, so a scope is needed to resolve it outside a request.
using (var scope = app.Services.CreateScope())
{
    scope.ServiceProvider.GetRequiredService<AppDbContext>().Database.EnsureCreated();
}

app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(Path.Combine(app.Environment.ContentRootPath, "node_modules")),
    RequestPath = "/lib"
});
app.MapStaticAssets();
app.MapRazorPages();
app.MapGet("/", () => Results.Redirect("/VendorGroups/VendorGroupList"));

MapList<Vendor>(app);
MapList<Lead>(app);
MapCrud<VendorGroup>(app);
MapCrud<VendorContact>(app, "VC");
MapCrud<LeadContact>(app, "LC");

app.Run();

static RouteGroupBuilder MapList<T>(WebApplication app) where T : class, IEntity
{
    // The route comes from the type name, e.g. /api/VendorContact.
    var api = app.MapGroup("/api/" + typeof(T).Name);
    api.MapGet("/", (AppDbContext db) => db.Set<T>().OrderBy(x => x.Id).ToListAsync());
    return api;
}

static void MapCrud<T>(WebApplication app, string? numberPrefix = null) where T : class, IEntity
{
    var api = MapList<T>(app);
    api.MapPost("/", async (T item, AppDbContext db) =>
    {
        db.Add(item);
        await db.SaveChangesAsync();
        // The number depends on the store-generated Id, so it needs a second save after the first;
        // prefix "VC" and Id 42 give "VC00042", and Id 123456 gives "VC123456".
        if (item is INumbered numbered && numberPrefix != null)
        {
            numbered.Number = numberPrefix + item.Id.ToString("D5");
            await db.SaveChangesAsync();
        }
        return item;
    });
    api.MapPut("/{id:int}", async (int id, T item, AppDbContext db) =>
    {
        var existing = await db.Set<T>().FindAsync(id);
        if (existing == null) return Results.NotFound();
        item.Id = id;
        // Copying the stored Number onto the incoming item keeps clients from changing it; the
        // cast holds because both objects are the same T.
        if (item is INumbered numbered) numbered.Number = ((INumbered)existing).Number;
        // SetValues copies scalar properties onto the tracked row, and navigation properties are
        // not copied.
        db.Entry(existing).CurrentValues.SetValues(item);
        await db.SaveChangesAsync();
        return Results.Ok(existing);
    });
    api.MapDelete("/{id:int}", async (int id, AppDbContext db) =>
        await db.Set<T>().Where(x => x.Id == id).ExecuteDeleteAsync() == 0 ? Results.NotFound() : Results.NoContent());
}
