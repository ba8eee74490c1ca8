// Stand-in for the diary web service: an in-memory minimal API seeded from data.json; with
// --state FILE it starts from that file when it exists and writes its whole state there after each change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using GarraTro.RestModels;
using GarraTro.RestModels.Responses;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace DiaryServerStub
{
    public class UserRecord
    {
        public User User { get; set; }
        public string Password { get; set; }
        public int Failures { get; set; }
        public DateTime LockedUntil { get; set; }
    }

    public class Owned<T>
    {
        public int UserId { get; set; }
        public DateTime Modified { get; set; }
        public T Item { get; set; }
    }

    public class DiaryData
    {
        public DateTime DataTime { get; set; }
        public List<UserRecord> Users { get; set; } = new List<UserRecord>();
        public List<Profession> Professions { get; set; } = new List<Profession>();
        public List<Template> Templates { get; set; } = new List<Template>();
        public List<PropertyRegion> PropertyRegions { get; set; } = new List<PropertyRegion>();
        public List<Property> Properties { get; set; } = new List<Property>();
        public List<Owned<Appraisal>> Appraisals { get; set; } = new List<Owned<Appraisal>>();
        public List<Owned<Tag>> Tags { get; set; } = new List<Owned<Tag>>();
        public List<Owned<ResourceWithValues>> Resources { get; set; } = new List<Owned<ResourceWithValues>>();
    }

    public static class DiaryServer
    {
        public const int MaxFailures = 5;
        public static readonly TimeSpan LockoutTime = TimeSpan.FromMinutes(10);
        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, IgnoreReadOnlyProperties = true };

        public static void Main(string[] args)
        {
            Build(args, null).Run();
        }

        public static WebApplication Start(string url, string dataPath = null)
        {
            var app = Build(new string[0], dataPath);
            app.Urls.Clear();
            app.Urls.Add(url);
            app.StartAsync().Wait();
            return app;
        }

        /// <summary>A saved state as it was written, else data.json with every time set to its DataTime.</summary>
        public static DiaryData Load(string dataPath = null, string statePath = null)
        {
            var saved = statePath != null && File.Exists(statePath);
            var path = saved ? statePath : dataPath ?? Path.Combine(AppContext.BaseDirectory, "data.json");
            var data = JsonSerializer.Deserialize<DiaryData>(File.ReadAllText(path), JsonOptions);
            if (saved) return data;
            var t0 = data.DataTime = DateTime.SpecifyKind(data.DataTime, DateTimeKind.Utc);
            foreach (var t in data.Templates) { t.DateCreated = t.DateCreated == default ? t0 : t.DateCreated; t.DateModified = t0; }
            foreach (var a in data.Appraisals) { a.Modified = t0; a.Item.DateLastModified = t0; }
            foreach (var t in data.Tags) { t.Modified = t0; t.Item.DateModifiedServer = t0; }
            foreach (var r in data.Resources)
            {
                r.Modified = t0;
                r.Item.DateModifiedServer = t0;
                r.Item.Values ??= new List<PropertyValue>();
                r.Item.Values.ForEach(v => v.ResourceId = r.Item.ResourceId);
            }
            return data;
        }

        public static WebApplication Build(string[] args, string dataPath)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o =>
            {
                o.SerializerOptions.PropertyNamingPolicy = null;
                o.SerializerOptions.PropertyNameCaseInsensitive = true;
                o.SerializerOptions.IgnoreReadOnlyProperties = true;
            });
            var app = builder.Build();
            var statePath = app.Configuration["state"];
            var data = Load(dataPath, statePath);
            var gate = new object();

            // Called under the gate after each change.
            void Save()
            {
                if (statePath != null) File.WriteAllText(statePath, JsonSerializer.Serialize(data, JsonOptions));
            }

            UserRecord Auth(HttpContext ctx)
            {
                var header = ctx.Request.Headers.Authorization.ToString();
                if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return null;
                string[] parts;
                try { parts = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())).Split(':', 2); }
                catch (FormatException) { return null; }
                if (parts.Length != 2 || !int.TryParse(parts[0], out var id)) return null;
                return data.Users.FirstOrDefault(u => u.User.UserId == id && u.User.ApiKey == parts[1]);
            }

            app.MapGet("/", () => "Diary server");

            app.MapPost("/authenticate", async (HttpContext ctx) =>
            {
                var form = await ctx.Request.ReadFormAsync();
                string email = form["email"], password = form["password"];
                lock (gate)
                {
                    var now = DateTime.UtcNow;
                    var rec = data.Users.FirstOrDefault(u =>
                        string.Equals(u.User.Email, (email ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
                    var resp = new AuthenticateResponse { EmailExists = rec != null };
                    if (rec == null) return resp;
                    if (rec.LockedUntil > now)
                    {
                        resp.LockedOut = true;
                        return resp;
                    }
                    if (rec.Password != password)
                    {
                        if (++rec.Failures >= MaxFailures)
                        {
                            rec.Failures = 0;
                            rec.LockedUntil = now + LockoutTime;
                            resp.LockedOut = true;
                        }
                        Save();
                        return resp;
                    }
                    rec.Failures = 0;
                    Save();
                    resp.PasswordCorrect = resp.Success = true;
                    resp.UserDetails = rec.User;
                    return resp;
                }
            });

            app.MapPost("/tags", (HttpContext ctx, Tag tag) =>
            {
                lock (gate)
                {
                    var rec = Auth(ctx);
                    if (rec == null) return Results.Unauthorized();
                    var userId = rec.User.UserId;
                    var now = DateTime.UtcNow;
                    var existing = data.Tags.FirstOrDefault(t => t.Item.TagId == tag.TagId && tag.TagId > 0);
                    if (existing != null && existing.UserId != userId) existing = null;
                    var resp = new TagPostResponse { LocalTagId = tag.TagId, Status = existing == null ? "Created" : "Updated" };
                    if (existing == null)
                    {
                        tag.TagId = Math.Max(1000, data.Tags.Select(t => t.Item.TagId).DefaultIfEmpty(0).Max() + 1);
                        tag.DateCreated = tag.DateCreated == default ? now : tag.DateCreated;
                        existing = new Owned<Tag> { UserId = userId };
                        data.Tags.Add(existing);
                    }
                    else tag.DateCreated = existing.Item.DateCreated;
                    tag.DateModifiedServer = existing.Modified = now;
                    tag.ModifiedSinceLastSync = false;
                    existing.Item = tag;
                    resp.ServerTagId = tag.TagId;
                    Save();
                    return Results.Ok(resp);
                }
            });

            app.MapPost("/resources", (HttpContext ctx, ResourceWithValues res) =>
            {
                lock (gate)
                {
                    var rec = Auth(ctx);
                    if (rec == null) return Results.Unauthorized();
                    var userId = rec.User.UserId;
                    var now = DateTime.UtcNow;
                    var resp = new ResourcePostResponse { LocalResourceId = res.ResourceId };
                    Owned<ResourceWithValues> entry = null;
                    if (res.ResourceId > 0)
                    {
                        entry = data.Resources.FirstOrDefault(r => r.Item.ResourceId == res.ResourceId);
                        if (entry == null || entry.UserId != userId || entry.Item.Deleted)
                        {
                            return Results.StatusCode(StatusCodes.Status410Gone);
                        }
                        res.VersionId = entry.Item.VersionId + 1;
                        res.DateCreated = entry.Item.DateCreated;
                        resp.Status = "Updated";
                    }
                    else
                    {
                        res.ResourceId = Math.Max(1000, data.Resources.Select(r => r.Item.ResourceId).DefaultIfEmpty(0).Max() + 1);
                        res.VersionId = 1;
                        res.DateCreated = res.DateCreated == default ? now : res.DateCreated;
                        entry = new Owned<ResourceWithValues> { UserId = userId };
                        data.Resources.Add(entry);
                        resp.Status = "Created";
                    }
                    res.Values = (res.Values ?? new List<PropertyValue>()).Where(v => v != null).ToList();
                    res.Values.ForEach(v => v.ResourceId = res.ResourceId);
                    res.DateModifiedServer = entry.Modified = now;
                    res.ModifiedSinceLastSync = false;
                    entry.Item = res;
                    resp.ServerResourceId = res.ResourceId;
                    resp.ServerVersionId = res.VersionId;
                    Save();
                    return Results.Ok(resp);
                }
            });

            app.MapGet("/learningdiary", (HttpContext ctx, long? since) =>
            {
                lock (gate)
                {
                    var rec = Auth(ctx);
                    if (rec == null) return Results.Unauthorized();
                    var userId = rec.User.UserId;
                    var after = new DateTime(Math.Clamp(since ?? 0, 0, DateTime.MaxValue.Ticks), DateTimeKind.Utc);
                    var all = after < data.DataTime;
                    var resources = data.Resources.Where(r => r.UserId == userId && r.Modified > after).Select(r => r.Item).ToList();
                    return Results.Ok(new LearningDiaryResponse
                    {
                        Templates = all ? data.Templates.ToList() : new List<Template>(),
                        PropertyRegions = all ? data.PropertyRegions.ToList() : new List<PropertyRegion>(),
                        Properties = all ? data.Properties.ToList() : new List<Property>(),
                        Professions = all ? data.Professions.ToList() : new List<Profession>(),
                        Tags = data.Tags.Where(t => t.UserId == userId && t.Modified > after).Select(t => t.Item).ToList(),
                        Resources = resources.Select(r => new Resource
                        {
                            ResourceId = r.ResourceId, VersionId = r.VersionId, TemplateId = r.TemplateId, Title = r.Title,
                            AppraisalId = r.AppraisalId, DateCreated = r.DateCreated, DateModifiedServer = r.DateModifiedServer,
                            DateModifiedLocal = r.DateModifiedLocal, Deleted = r.Deleted, TagIds = r.TagIds ?? "", Rank = r.Rank
                        }).ToList(),
                        PropertyValues = resources.SelectMany(r => r.Values).ToList(),
                        Attachments = new List<Attachment>(),
                        Appraisals = data.Appraisals.Where(a => a.UserId == userId && a.Modified > after).Select(a => a.Item).ToList(),
                        User = rec.User
                    });
                }
            });

            app.MapPut("/user/profession/{id:int}", (HttpContext ctx, int id) =>
            {
                lock (gate)
                {
                    var rec = Auth(ctx);
                    if (rec == null) return Results.Unauthorized();
                    rec.User.ProfessionId = id;
                    Save();
                    return Results.Ok(new UserUpdateResponse { Success = true, Message = "Profession updated" });
                }
            });

            app.MapGet("/templates", () =>
            {
                lock (gate)
                {
                    return new TemplatesResponse
                    {
                        Templates = data.Templates.ToList(),
                        PropertyRegions = data.PropertyRegions.ToList(),
                        Properties = data.Properties.ToList(),
                        Professions = data.Professions.ToList()
                    };
                }
            });

            return app;
        }
    }
}
