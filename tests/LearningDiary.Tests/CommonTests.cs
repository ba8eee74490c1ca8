/*
 * xUnit tests for the diary's shared code: local ids, database lookups and saves, settings, text
 * and time formatting, tag option lists, search ranking, typed property values and
 * development-note aliases. Tests that touch App.Database first call Folders.NewDatabase, then
 * insert rows through the Add, Value and Prop helpers before calling the code under test, so each
 * expected list follows from the rows inserted in that test. Tests whose expected text depends on
 * number or month formatting set the current culture to the invariant one first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GarraTro.RestModels;
using LearningDiary.Android;
using LearningDiary.Common;
using Xunit;
using Resource = GarraTro.RestModels.Resource;

namespace LearningDiary.Tests;

public class CommonTests
{
    /// <summary>
    /// Writes the row straight to the database, bypassing the SaveToDatabase methods, so the
    /// expected values come only from the row as built.
    /// </summary>
    static void Add(object row) => App.Database.Insert(row);

    static PropertyValue Value(int resource, int property, string text = null, DateTime? date = null) =>
        new PropertyValue { ResourceId = resource, PropertyId = property, ValueString = text, ValueDate = date };

    /// <summary>
    /// Defaults give a visible, live property of weight 0; the named arguments switch on just the
    /// flag that a case needs.
    /// </summary>
    static void Prop(int id, int template, int weight = 0, bool hidden = false, bool deleted = false, string alias = null) =>
        Add(new Property { PropertyId = id, TemplateId = template, Weight = weight, Hidden = hidden, Deleted = deleted, Alias = alias });

    [Fact]
    public void NextLocalIdAndCountLocalOnlyObjects()
    {
        Folders.NewDatabase();
        // The table is empty here, so the first local id is -1. Local ids count downward from
        // there.
        Assert.Equal(-1, Helpers.NextLocalId<Resource>());
        Add(new Resource { ResourceId = -1 });
        Add(new Resource { ResourceId = 5 });
        // With -1 and 5 stored, the next local id is -2: one below the lowest negative id. The
        // positive 5 is ignored, and only the -1 row counts as local-only.
        Assert.Equal(-2, Helpers.NextLocalId<Resource>());
        Assert.Equal(1, Helpers.CountLocalOnlyObjects<Resource>());
        Assert.Equal(-1, Helpers.NextLocalId<Tag>());
        // Profession has no entity name, and asking for one throws.
        Assert.Throws<InvalidOperationException>(() => Helpers.EntityName<Profession>());
    }

    [Fact]
    public void TemplatesForCurrentProfessionFollowProfessionOrder()
    {
        Folders.NewDatabase();
        for (int id = 1; id <= 5; id++)
        {
            // Weight equals the id, so weight order would give 1, 3, 4. Template 2 is marked
            // deleted.
            Add(new Template { TemplateId = id, Weight = id, Deleted = id == 2 });
        }
        Add(new Profession { ProfessionId = 7, Name = "GP", TemplateIds = "3,1,2,4" });
        // No Settings row has been saved yet, so there is no current profession and the list is
        // empty.
        Assert.Empty(Helpers.TemplatesForCurrentProfession());

        new Settings { ProfessionId = 7 }.Save();
        // The result follows the profession's TemplateIds order "3,1,2,4" rather than weight
        // order, and deleted template 2 drops out.
        Assert.Equal(new[] { 3, 1, 4 }, Helpers.TemplatesForCurrentProfession().Select(t => t.TemplateId));

        Add(new Profession { ProfessionId = 8, Name = "Other", TemplateIds = "" });
        new Settings { ProfessionId = 8 }.Save();
        Assert.Empty(Helpers.TemplatesForCurrentProfession());
    }

    [Fact]
    public void ProfessionsAlphabeticalWithOtherLast()
    {
        Folders.NewDatabase();
        foreach (var name in new[] { "Pharmacist", "Other", "Dentist", "Nurse" })
        {
            // Length plus first character gives distinct ids: Pharmacist 10+80=90, Other 5+79=84,
            // Dentist 7+68=75, Nurse 5+78=83.
            Add(new Profession { ProfessionId = name.Length + name[0], Name = name });
        }
        // Names sort alphabetically, except that "Other" comes last even though it would sort
        // between Nurse and Pharmacist.
        Assert.Equal(new[] { "Dentist", "Nurse", "Pharmacist", "Other" }, DatabaseRetrieval.Professions().Select(p => p.Name));
    }

    [Fact]
    public void PropertiesAndRegionsForTemplate()
    {
        Folders.NewDatabase();
        Prop(1, 1, 3);
        Prop(2, 1, 1, hidden: true);
        Prop(3, 1, deleted: true);
        Prop(4, 1, 2);
        Prop(5, 2);
        // By default, hidden 2 and deleted 3 are left out, and the rest sort by weight: 4 (weight
        // 2) comes before 1 (weight 3). Property 5 belongs to template 2.
        Assert.Equal(new[] { 4, 1 }, DatabaseRetrieval.PropertiesForTemplate(1).Select(p => p.PropertyId));
        // Passing true adds hidden property 2 (weight 1) at the front. Deleted property 3 is still
        // excluded.
        Assert.Equal(new[] { 2, 4, 1 }, DatabaseRetrieval.PropertiesForTemplate(1, true).Select(p => p.PropertyId));

        foreach (var (id, template, weight) in new[] { (1, 1, 2), (2, 1, 1), (3, 1, 0), (4, 2, 0) })
        {
            Add(new PropertyRegion { PropertyRegionId = id, TemplateId = template, Weight = weight, Deleted = id == 3 });
        }
        // Deleted region 3 and template 2's region 4 drop out, and weights 1 and 2 order the rest
        // as 2, 1.
        Assert.Equal(new[] { 2, 1 }, DatabaseRetrieval.PropertyRegionsForTemplate(1).Select(r => r.PropertyRegionId));
    }

    [Fact]
    public void ResourcesToResourcesWithPropertiesGetOwnTemplatePropertiesAndValues()
    {
        Folders.NewDatabase();
        var date = new DateTime(2016, 3, 4, 9, 0, 0);
        Prop(1, 1, alias: "Date");
        Prop(2, 1, alias: "Title");
        Prop(3, 2, alias: "Title");
        Prop(4, 1, deleted: true);
        Add(Value(-1, 1, date: date));
        Add(Value(-1, 2, "mine"));
        Add(Value(5, 3, "yours"));
        // The value for resource 9 belongs to no resource in the list, so it must not appear in
        // any result.
        Add(Value(9, 2, "other"));

        var result = DatabaseRetrieval.ResourcesToResourcesWithProperties(new List<Resource>
        {
            new Resource { ResourceId = -1, TemplateId = 1 },
            new Resource { ResourceId = 5, TemplateId = 2 }
        });

        Assert.Equal(new[] { -1, 5 }, result.Select(r => r.ResourceId));
        // Resource -1 gets only its own template's live properties, 1 and 2. Deleted property 4 is
        // left out even though it belongs to template 1.
        Assert.Equal(new[] { 1, 2 }, result[0].Properties.Select(p => p.PropertyId).OrderBy(i => i));
        Assert.Equal("mine", result[0].Properties.Single(p => p.PropertyId == 2).ValueString);
        // The "Date" alias property supplies DateForDisplay. Resource 5's template has no such
        // property, so its date stays default(DateTime).
        Assert.Equal(date, result[0].DateForDisplay);
        Assert.Equal("yours", result[1].Properties.Single().ValueString);
        Assert.Equal(default(DateTime), result[1].DateForDisplay);
        Assert.Empty(DatabaseRetrieval.ResourcesToResourcesWithProperties(new List<Resource>()));
    }

    [Fact]
    public void GettersReturnBlankObjectForMissingId()
    {
        Folders.NewDatabase();
        Add(new Appraisal { AppraisalId = 3, AppraisalYear = "2016" });
        Assert.Equal("2016", DatabaseRetrieval.GetAppraisal(3).AppraisalYear);
        Assert.Equal("None", DatabaseRetrieval.GetAppraisal(4).AppraisalYear);
        Assert.Equal(0, DatabaseRetrieval.GetResource(8).ResourceId);
        Assert.Null(DatabaseRetrieval.GetProfession(8).Name);
    }

    [Fact]
    public void SaveResourceInsertsNewAndKeepsStoredVersionId()
    {
        Folders.NewDatabase();
        new Resource { ResourceId = -1, Title = "New" }.SaveToDatabase();
        var saved = App.Database.Get<Resource>(-1);
        Assert.Equal("New", saved.Title);
        Assert.True(saved.ModifiedSinceLastSync);
        // Saving a new resource marks it for sync and fills in a creation date.
        Assert.NotEqual(DateTime.MinValue, saved.DateCreated);

        Add(new Resource { ResourceId = 4, VersionId = 7, Title = "Old" });
        new ResourceWithProperties(new Resource { ResourceId = 4, Title = "Changed" }).SaveToDatabase();
        var replaced = App.Database.Get<Resource>(4);
        Assert.Equal("Changed", replaced.Title);
        // The incoming object has VersionId 0, yet the stored 7 survives the replace, so saving
        // from the app never overwrites the server's version.
        Assert.Equal(7, replaced.VersionId);
        Assert.True(replaced.ModifiedSinceLastSync);
        // ResourceId 0 is neither a local (negative) id nor a server id, so saving refuses it.
        Assert.Throws<InvalidOperationException>(() => new Resource().SaveToDatabase());
    }

    [Fact]
    public void SaveResourceWithValuesReplacesValuesAndKeepsVersionId()
    {
        Folders.NewDatabase();
        new Resource { ResourceId = -1, Title = "New" }.SaveToDatabase(new List<PropertyValue> { Value(-1, 1, "a") });
        Assert.Equal("New", App.Database.Get<Resource>(-1).Title);
        Assert.Equal("a", DatabaseRetrieval.ValuesForResource(-1).Single().ValueString);

        Add(new Resource { ResourceId = 4, VersionId = 7, Title = "Old" });
        Add(Value(4, 1, "old1"));
        Add(Value(4, 2, "old2"));
        new Resource { ResourceId = 4, Title = "Changed" }.SaveToDatabase(new List<PropertyValue> { Value(4, 3, "new") });
        var saved = App.Database.Get<Resource>(4);
        Assert.Equal("Changed", saved.Title);
        Assert.Equal(7, saved.VersionId);
        Assert.True(saved.ModifiedSinceLastSync);
        // The values of resource 4 are replaced as a whole: old1 and old2 are gone and only "new"
        // remains. Resource -1 keeps its own value.
        Assert.Equal(new[] { "new" }, DatabaseRetrieval.ValuesForResource(4).Select(v => v.ValueString));
        Assert.Single(DatabaseRetrieval.ValuesForResource(-1));
        Assert.Throws<InvalidOperationException>(() => new Resource().SaveToDatabase(new List<PropertyValue>()));
    }

    [Fact]
    public void SaveTagInsertsReplacesAndRefusesIdZero()
    {
        Folders.NewDatabase();
        new Tag { TagId = -1, Title = "New" }.SaveToDatabase();
        Assert.True(DatabaseRetrieval.GetTag(-1).ModifiedSinceLastSync);
        new Tag { TagId = -1, Title = "Renamed" }.SaveToDatabase();
        // Saving the same TagId again replaces the row instead of adding a second one.
        Assert.Equal("Renamed", App.Database.Table<Tag>().Single().Title);
        Assert.Throws<InvalidOperationException>(() => new Tag().SaveToDatabase());
    }

    [Fact]
    public void SettingsSaveAndLoadRoundTrip()
    {
        Folders.NewDatabase();
        // A fresh database gives settings with FirstRun true.
        Assert.True(new Settings().Load().FirstRun);
        var sync = new DateTime(2017, 5, 6, 7, 8, 9);
        new Settings { FirstRun = false, ProfessionId = 4, LastSyncServer = sync }.Save();
        var loaded = new Settings().Load();
        Assert.False(loaded.FirstRun);
        Assert.Equal(4, loaded.ProfessionId);
        Assert.Equal(sync, loaded.LastSyncServer);
        // Save keeps a single Settings row rather than appending one per save.
        Assert.Equal(1, App.Database.Table<Settings>().Count());
    }

    [Fact]
    public void ReadOptionsReturnsValuesAndLabels()
    {
        // Each option's value attribute becomes a key and its label attribute the text, with keys
        // kept in document order.
        var options = Helpers.ReadOptions("<options><option value=\"a\" label=\"A\"/><option value=\"b\" label=\"Bee\"/></options>");
        Assert.Equal(new[] { "a", "b" }, options.AllKeys);
        Assert.Equal("A", options["a"]);
        Assert.Equal("Bee", options["b"]);
    }

    [Fact]
    public void CreditsToHoursAndPluralise()
    {
        // The invariant culture fixes the thousands separator in "1,500", so the result does not
        // depend on the machine running the test.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // 0.39 of an hour is 23.4 minutes, shown as 23 mins. A whole number of hours such as 1m
        // comes out with trailing text that TrimEnd strips, and 0.5m shows minutes only.
        Assert.Equal("3 hours 23 mins", Helpers.CreditsToHours(3.39m));
        Assert.Equal("30 mins", Helpers.CreditsToHours(0.5m));
        Assert.Equal("1 hour", Helpers.CreditsToHours(1m).TrimEnd());
        Assert.Equal("0 hours", Helpers.CreditsToHours(0m).TrimEnd());
        Assert.Equal("1,500 days", Helpers.Pluralise(1500, "day"));
        Assert.Equal("0 children", Helpers.Pluralise(0, "child", "children"));
    }

    [Fact]
    public void ShortenCutsAtWholeWord()
    {
        // The 15-character limit includes the "...", so 12 characters are kept: "The quick br".
        // Whole-word mode then cuts back to the last space.
        Assert.Equal("The quick...", Helpers.Shorten("The quick brown fox", 15));
        Assert.Equal("The quick br...", Helpers.Shorten("The quick brown fox", 15, false));
        // A single word longer than the limit falls back to the mid-word cut.
        Assert.Equal("Pneumonoultr...", Helpers.Shorten("Pneumonoultramicroscopic", 15));
        // Text that fits is returned trimmed, with no dots added.
        Assert.Equal("Short text", Helpers.Shorten("  Short text ", 15));
    }

    [Theory]
    [InlineData(2, "Less than 10 seconds")]
    [InlineData(5 * 60 + 5, "5 minutes")]
    [InlineData(3 * 86400 + 5, "3 days")]
    [InlineData(15 * 86400, "2 weeks")]
    [InlineData(91 * 86400, "3 months")]
    [InlineData(740 * 86400, "2 years")]
    public void TimeAgo(int secondsAgo, string expected)
    {
        // The results are whole units: 305 s gives 5 minutes, 15 days gives 2 weeks, 91 days gives
        // 3 months and 740 days gives 2 years.
        Assert.Equal(expected, Helpers.TimeAgo(DateTime.Now.AddSeconds(-secondsAgo)));
    }

    [Fact]
    public void AppraisalDateText()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        var start = new DateTime(2015, 4, 3);
        var end = new DateTime(2016, 4, 2);
        Assert.Equal("3 Apr 2015 to 2 Apr 2016", Helpers.AppraisalDateText(start, end));
        Assert.Equal("3 Apr 2015 onwards", Helpers.AppraisalDateText(start, null));
        // A missing start gives "Dates not set" even when an end date is present. A missing end
        // alone gives "onwards".
        Assert.Equal("Dates not set", Helpers.AppraisalDateText(null, end));
    }

    [Fact]
    public void OccurrencesInStringIgnoresCase()
    {
        Assert.Equal(2, Helpers.OccurrencesInString("aXaxa", "x"));
        Assert.Equal(3, Helpers.OccurrencesInString("Test test TEST", "test"));
        // "." counts once in "a.b", so the search text is matched literally; a regex wildcard
        // would match all three characters.
        Assert.Equal(1, Helpers.OccurrencesInString("a.b", "."));
        Assert.Equal(0, Helpers.OccurrencesInString(null, "x"));
        // A null haystack or an empty search text both count 0.
        Assert.Equal(0, Helpers.OccurrencesInString("abc", ""));
    }

    [Fact]
    public void TagsToGenericOptionsGroupsTagsUnderRoles()
    {
        var tags = new List<Tag>
        {
            new Tag { TagId = 10, Title = "Zeta", IsParent = true },
            new Tag { TagId = 1, Title = "b", ParentId = 10 },
            new Tag { TagId = 11, Title = "Alpha", IsParent = true },
            new Tag { TagId = 2, Title = "a", ParentId = 11 },
            new Tag { TagId = 3, Title = "loose" }
        };
        var options = AndroidHelpers.TagsToGenericOptions(tags, new[] { 2, 10 });
        // "*" marks a bold header, "+" a selected option.
        Assert.Equal(new[] { "loose", "Alpha*", "  a+", "Zeta*+", "  b" },
            options.Select(o => o.Title + (o.Bold ? "*" : "") + (o.Selected ? "+" : "")));
    }

    [Fact]
    public void RankForWordsScoresOccurrencesInTitle()
    {
        var resource = new Resource { Title = "Cat and cat with dog" };
        resource.RankForWords(new[] { "cat", "dog", "", "bird" });
        // "cat" matches twice regardless of case and "dog" once, while the empty word and "bird"
        // add nothing: 3 matches give 300.
        Assert.Equal(300, resource.Rank);
    }

    [Fact]
    public void GetValueByPrimitive()
    {
        var date = new DateTime(2016, 1, 2);
        Func<string, decimal?, object> value = (primitive, number) =>
            new ResourceWithProperties.PropertyWithValue { Primitive = primitive, ValueInt = number, ValueString = "s", ValueDate = date }.GetValue();
        // Int truncates 2.7 to 2 rather than rounding, and a null number gives 0.
        Assert.Equal(2, value("Int", 2.7m));
        Assert.Equal(0, value("Int", null));
        Assert.Equal(2.5m, value("Decimal", 2.5m));
        Assert.Equal(true, value("Boolean", 1m));
        // Boolean is true only for 1. Both 2 and null give false.
        Assert.Equal(false, value("Boolean", 2m));
        Assert.Equal(false, value("Boolean", null));
        Assert.Equal(date, value("Date", 1m));
        // Date and Text read their own fields and ignore ValueInt.
        Assert.Equal("s", value("Text", 1m));
    }

    [Fact]
    public void SpecifyDateTimeKindsMarksUtcKeepingClockTime()
    {
        var local = new DateTime(2016, 1, 2, 9, 30, 0, DateTimeKind.Local);
        var resource = new ResourceWithValues(new Resource(), new List<PropertyValue> { Value(1, 1, date: local), Value(1, 2, "x") });
        resource.SpecifyDateTimeKindsForSerialization();
        Assert.Equal(DateTimeKind.Utc, resource.Values[0].ValueDate.Value.Kind);
        // The Kind becomes Utc while Ticks stay the same, so the clock time is relabelled, not
        // converted. A null date stays null.
        Assert.Equal(local.Ticks, resource.Values[0].ValueDate.Value.Ticks);
        Assert.Null(resource.Values[1].ValueDate);
    }

    [Fact]
    public void DevNoteAliasesAndNames()
    {
        Assert.Equal(DevNote.Types.SIE, DevNote.GetTypeFromAlias("SI"));
        Assert.Equal(DevNote.Types.SIE, DevNote.GetTypeFromAlias("SE"));
        Assert.Equal(DevNote.Types.SIE, DevNote.GetTypeFromAlias("SIE"));
        Assert.Equal(DevNote.Types.CPD, DevNote.GetTypeFromAlias("Unknown"));
        // Both SI and SE read as SIE, but writing SIE back gives "SE". An unknown alias or the
        // value 0 falls back to CPD.
        Assert.Equal("SE", DevNote.ReturnAliasFromType((int)DevNote.Types.SIE));
        Assert.Equal("CPD", DevNote.ReturnAliasFromType(0));
        foreach (DevNote.Types type in Enum.GetValues(typeof(DevNote.Types)))
        {
            Assert.Equal(type, DevNote.GetTypeFromAlias(DevNote.ReturnAliasFromType((int)type)));
        }
        Assert.Equal("Significant Event", DevNote.TypeName(DevNote.Types.SIE));
        // xUnit's Assert.Throws requires the exact type, so this checks that an undefined type
        // throws a plain Exception.
        Assert.Throws<Exception>(() => DevNote.TypeName((DevNote.Types)99));
        Assert.Equal("On hold", DevNote.StatusDescription((int)DevNote.Statuses.OnHold));
        // Status 0 has no description and gives an empty string.
        Assert.Equal(string.Empty, DevNote.StatusDescription(0));
    }
}
