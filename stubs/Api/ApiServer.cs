// Replaces the app's web API (Constants.API_URI, routes under /api/) and its blob storage
// (Constants.STORAGE_ACCOUT_URL, files under /blobs/) with one loopback server over data.json.
using System.Net;
using System.Text;
using System.Text.Json;

namespace MiteMex.Api
{
    public static class ApiServer
    {
        const int PageSize = 4;

        /// <summary>
        /// Builds the server with every route; the address comes from --urls in args.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var baseDir = AppContext.BaseDirectory;
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = baseDir });
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();

            var data = JsonSerializer.Deserialize<DataSet>(File.ReadAllText(Path.Combine(baseDir, "data.json")));
            var teachers = data.Teachers;
            var events = data.Events;
            var image = File.ReadAllBytes(Path.Combine(baseDir, "storage", "placeholder.jpg"));
            var policy = Path.Combine(baseDir, "storage", "privacy-policy.html");

            TeacherRecord FindTeacher(int id) => teachers.FirstOrDefault(t => t.Id == id);
            EventRecord FindEvent(int id) => events.FirstOrDefault(e => e.Id == id);
            IEnumerable<EventRecord> EventsOf(int teacherId) => events.Where(e => e.Teachers != null && e.Teachers.Contains(teacherId));
            object TeacherView(TeacherRecord t) => new { t.Id, t.Name, t.MainLocation };
            object TeacherDetailView(TeacherRecord t) => new { t.Id, t.Name, t.MainLocation, t.UserId, t.Owner, t.Certifications };
            object EventView(EventRecord e) => new { e.Id, e.Name, e.Date, e.Address };
            object EventDetailView(EventRecord e) => new
            {
                e.Id, e.Name, e.Date, e.Address, e.Owner, e.Location,
                Teachers = (e.Teachers ?? []).Select(FindTeacher).Where(t => t != null).Select(TeacherView).ToList()
            };

            var api = app.MapGroup("/api");

            api.MapGet("/teachers/{page:int}", (int page) => Results.Ok(Page(teachers, page).Select(TeacherView).ToList()));
            api.MapGet("/teachers/detail/{id:int}", (int id) =>
                FindTeacher(id) is { } t ? Results.Ok(TeacherDetailView(t)) : Results.NotFound());
            api.MapGet("/teachers/position/{longitude}/{latitude}/{distance}", (double longitude, double latitude, double distance) =>
                Near(teachers, t => t.MainLocation, longitude, latitude, distance, TeacherView));

            api.MapGet("/eventitems/{page:int}", (int page) => Results.Ok(Page(events, page).Select(EventView).ToList()));
            api.MapGet("/eventitems/detail/{id:int}", (int id) =>
                FindEvent(id) is { } e ? Results.Ok(EventDetailView(e)) : Results.NotFound());
            api.MapGet("/eventitems/teacher/{teacherId:int}/{page:int}", (int teacherId, int page) =>
                Results.Ok(Page(EventsOf(teacherId), page).Select(EventView).ToList()));
            api.MapGet("/eventitems/position/{longitude}/{latitude}/{distance}", (double longitude, double latitude, double distance) =>
                Near(events, e => e.Address, longitude, latitude, distance, EventDetailView));
            api.MapGet("/eventitems/teacher/position/{teacherId:int}/{longitude}/{latitude}/{distance}",
                (int teacherId, double longitude, double latitude, double distance) =>
                    Near(EventsOf(teacherId), e => e.Address, longitude, latitude, distance, EventDetailView));

            api.MapGet("/geo/teachers", () => Results.Ok(teachers.Where(t => HasCoordinates(t.MainLocation)).Select(TeacherView).ToList()));
            api.MapGet("/geo/eventitems", () => Results.Ok(events.Where(e => HasCoordinates(e.Address)).Select(EventView).ToList()));
            api.MapGet("/geo/teachers/{teacherId:int}/eventitems", (int teacherId) =>
                Results.Ok(EventsOf(teacherId).Where(e => HasCoordinates(e.Address)).Select(EventView).ToList()));

            // The folder segment is ignored here, and every id that exists in data.json gets the
            // same placeholder image. A blob store returns whatever blob is stored under that
            // exact path, folder included.
            app.MapGet("/blobs/teachers-images/{folder}/{id:int}.jpg", (string folder, int id) =>
                FindTeacher(id) != null ? Results.Bytes(image, "image/jpeg") : Results.NotFound());
            app.MapGet("/blobs/events-images/{folder}/{id:int}.jpg", (string folder, int id) =>
                FindEvent(id) != null ? Results.Bytes(image, "image/jpeg") : Results.NotFound());
            // These bio and description pages are built on each request from the paragraphs in
            // data.json, with a fixed link added. A blob store returns the stored file as it is.
            app.MapGet("/blobs/teachers-bio/{folder}/{id:int}.html", (string folder, int id) =>
                FindTeacher(id) is { } t
                    ? Html(t.Name, t.Bio, $"https://www.portal.example/teachers/{t.Id}", $"More about {t.Name}")
                    : Results.NotFound());
            app.MapGet("/blobs/events-description/{folder}/{id:int}.html", (string folder, int id) =>
                FindEvent(id) is { } e
                    ? Html(e.Name, e.Description, $"https://www.portal.example/events/{e.Id}", "Sign up on the portal")
                    : Results.NotFound());
            app.MapGet("/blobs/privacy-policy.html", () => Results.File(policy, "text/html; charset=utf-8"));

            return app;
        }

        static IEnumerable<T> Page<T>(IEnumerable<T> items, int page) =>
            items.Skip((page - 1) * PageSize).Take(PageSize);

        static bool HasCoordinates(Place place) => place?.Latitude != null && place.Longitude != null;

        static IResult Near<T>(IEnumerable<T> items, Func<T, Place> place, double lon, double lat, double metres, Func<T, object> view)
        {
            return Results.Ok(items
                .Where(i => HasCoordinates(place(i)) && Haversine(lat, lon, place(i).Latitude.Value, place(i).Longitude.Value) <= metres)
                .Select(view)
                .ToList());
        }

        /// <summary>
        /// Great-circle distance in metres on a sphere of the Earth's mean radius.
        /// </summary>
        static double Haversine(double lat1, double lon1, double lat2, double lon2)
        {
            const double EarthRadius = 6371000;
            static double Rad(double degrees) => degrees * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2)
                + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lon2 - lon1) / 2), 2);
            return 2 * EarthRadius * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }

        static IResult Html(string title, string[] paragraphs, string link, string linkText)
        {
            var html = new StringBuilder();
            html.Append("<!DOCTYPE html>\n<html>\n<head>\n<meta charset=\"utf-8\">\n")
                .Append("<title>").Append(WebUtility.HtmlEncode(title)).Append("</title>\n</head>\n<body>\n");
            foreach (var paragraph in paragraphs ?? [])
            {
                html.Append("<p>").Append(WebUtility.HtmlEncode(paragraph)).Append("</p>\n");
            }
            html.Append("<p><a href=\"").Append(link).Append("\">").Append(WebUtility.HtmlEncode(linkText)).Append("</a></p>\n</body>\n</html>\n");
            return Results.Content(html.ToString(), "text/html; charset=utf-8");
        }
    }

    class DataSet
    {
        public List<TeacherRecord> Teachers { get; set; }
        public List<EventRecord> Events { get; set; }
    }

    class Place
    {
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public string FullAddress { get; set; }
    }

    class Certifications
    {
        public bool GeneralSkills { get; set; }
        public bool TeacherTraining { get; set; }
        public bool SisterStudio { get; set; }
    }

    class TeacherRecord
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public Place MainLocation { get; set; }
        public string UserId { get; set; }
        public string Owner { get; set; }
        public Certifications Certifications { get; set; }
        public string[] Bio { get; set; }
    }

    class EventRecord
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public DateTime Date { get; set; }
        public Place Address { get; set; }
        public string Owner { get; set; }
        public string Location { get; set; }
        public int[] Teachers { get; set; }
        public string[] Description { get; set; }
    }
}
