// Replacement for the app's backend registration/insurance API, for trying the screen here: serves
// data.json's labels, insurers, visits and saved insurance, and keeps what it is sent in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace RegistrationServer
{
    public record Insurer(string InsuranceId, string InsuranceName, bool RequiresSubscriberId, bool RequiresAlternateInsuranceName,
        bool RequiresSubscriberName, bool RequiresSubscriberDateOfBirth, decimal? Copay);

    public record PatientInsurance(string PatientId, string PatientInsuranceId, string InsuranceId, string SubscriberId,
        string AlternateInsuranceName, string SubscriberFirstName, string SubscriberLastName, DateTime? SubscriberDob);

    public record Info(string InsuranceNameLabel, string SubscriberIdLabel, string SubscriberFirstNameLabel, string SubscriberLastNameLabel,
        string SubscriberDOBLabel, bool InsuranceSaveForFutureVisitsDefaultValue, List<Insurer> RetailInsuranceInfo)
    {
        public bool Successful => true;
    }

    public record Data(Info Info, Dictionary<string, string> Visits, List<PatientInsurance> PatientInsurance);

    public record VisitInsurance(string PatientInsuranceId, bool SaveInsuranceForFutureVisits, PatientInsurance Insurance);

    public static class Program
    {
        public static void Main() => Start(Environment.GetEnvironmentVariable("MOBILE_API_URL") ?? "http://127.0.0.1:5080/").WaitForShutdown();

        // Starts the API on url; port 0 takes a free one, which app.Urls then tells.
        public static WebApplication Start(string url)
        {
            var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            var info = data.Info;
            var saved = data.PatientInsurance;
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            var app = builder.Build();
            app.Urls.Add(url);

            IResult Refuse(string message) => Results.BadRequest(new { Successful = false, Messages = new[] { message } });

            // Null when the insurer is known and each field it requires is filled, else why not.
            string Check(PatientInsurance p, out Insurer i)
            {
                i = info.RetailInsuranceInfo.Find(x => x.InsuranceId == p?.InsuranceId);
                var blank = i == null ? null : new[]
                {
                    (i.RequiresSubscriberId, p.SubscriberId, info.SubscriberIdLabel),
                    (i.RequiresAlternateInsuranceName, p.AlternateInsuranceName, info.InsuranceNameLabel),
                    (i.RequiresSubscriberName, p.SubscriberFirstName, info.SubscriberFirstNameLabel),
                    (i.RequiresSubscriberName, p.SubscriberLastName, info.SubscriberLastNameLabel),
                    (i.RequiresSubscriberDateOfBirth, p.SubscriberDob?.ToString(), info.SubscriberDOBLabel)
                }.FirstOrDefault(f => f.Item1 && string.IsNullOrWhiteSpace(f.Item2)).Item3;
                return i == null ? $"Unknown insurance '{p?.InsuranceId}'" : blank != null ? blank + " is required" : null;
            }

            PatientInsurance Store(PatientInsurance p, string patientId, string patientInsuranceId)
            {
                lock (saved)
                {
                    p = p with { PatientId = patientId, PatientInsuranceId = patientInsuranceId ?? $"PI{saved.Count + 1}" };
                    saved.RemoveAll(s => s.PatientInsuranceId == p.PatientInsuranceId);
                    saved.Add(p);
                }
                Console.WriteLine($"stored {p}");
                return p;
            }

            app.MapGet("insurance", () => info);

            app.MapPost("patients/{patientId}/insurance", (string patientId, PatientInsurance p) =>
                Check(p, out _) is string refusal ? Refuse(refusal) : Results.Ok(new { Successful = true, Store(p, patientId, null).PatientInsuranceId }));

            app.MapPut("patients/{patientId}/insurance/{patientInsuranceId}", (string patientId, string patientInsuranceId, PatientInsurance p) =>
                !saved.Any(s => s.PatientId == patientId && s.PatientInsuranceId == patientInsuranceId) ? Refuse($"Unknown patient insurance '{patientInsuranceId}'")
                : Check(p, out _) is string refusal ? Refuse(refusal)
                : Results.Ok(new { Successful = true, Store(p, patientId, patientInsuranceId).PatientInsuranceId }));

            app.MapPost("visits/{visitId}/insurance", (string visitId, VisitInsurance request) =>
            {
                if (!data.Visits.TryGetValue(visitId, out var patientId))
                    return Refuse($"Unknown visit '{visitId}'");
                var p = request.PatientInsuranceId == null ? request.Insurance
                    : saved.Find(s => s.PatientId == patientId && s.PatientInsuranceId == request.PatientInsuranceId);
                if (p == null)
                    return Refuse($"Unknown patient insurance '{request.PatientInsuranceId}'");
                if (Check(p, out var insurer) is string refusal)
                    return Refuse(refusal);
                if (request.PatientInsuranceId == null && request.SaveInsuranceForFutureVisits)
                    p = Store(p, patientId, null);
                Console.WriteLine($"visit {visitId} uses {p}");
                return Results.Ok(new { Successful = true, PatientRetailInsuranceInfo = p, insurer.Copay });
            });

            app.Start();
            Console.WriteLine($"listening on {string.Join(", ", app.Urls)}");
            return app;
        }
    }
}
