using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

namespace GalraNix
{
    /// <summary>
    /// A/B test: each cohort gives a flow segment (which features the user sees), an offer-screen
    /// segment (which call to action) and a product segment (which subscription product). A user
    /// is put in one of the valid cohorts at random, once (kept in the preferences); the start-up
    /// may then override it (Android: the control cohort; debug: a forced one). The cohorts come
    /// from the remote configuration's "abTest" entry, or from the local defaults:
    /// <code>
    /// "abTest": {
    ///   "controlCohort": "A",
    ///   "cohorts": { "A": { "flowSegment": "B", "offerScreenSegment": "U", "productSegment": "MONTHLY" }, ... },
    ///   "products": { "MONTHLY": { "apple": "...", "google": "...", "priceGoogle": 7.99, "freeTrialDays": 7 }, ... }
    /// }
    /// </code>
    /// </summary>
    public class HighlightsAbTest
    {
        // NONE: no cohort; UNSET: not chosen yet.
        public enum Cohorts { NONE, UNSET, A, B, C, D, E }
        public enum FlowSegment { A, B, E, F }
        public enum OfferScreenSegment { T, U, V, W }
        public enum ProductSegment { MONTHLY, YEARLY }

        public class CohortDefinition
        {
            public FlowSegment flowSegment;
            public OfferScreenSegment offerScreenSegment;
            public ProductSegment productSegment;
        }

        private const string KEY_COHORT = "AB_TEST_COHORT";

        private static HighlightsAbTest sharedInstance;

        public Cohorts cohort = Cohorts.UNSET;
        public Cohorts controlCohort;
        public FlowSegment flowSegment;
        public OfferScreenSegment offerScreenSegment;
        public ProductSegment productSegment;

        public Dictionary<Cohorts, CohortDefinition> validCohorts;
        public Dictionary<ProductSegment, string> appleProductIds;
        public Dictionary<ProductSegment, string> googleProductIds;
        public Dictionary<ProductSegment, double> pricesForGoogle;
        private Dictionary<ProductSegment, int> freeTrialPeriodsInDays;

        public static HighlightsAbTest GetInstance()
        {
            if (sharedInstance == null)
            {
                sharedInstance = new HighlightsAbTest();
            }
            return sharedInstance;
        }

        // The store registers the products before the configuration arrives, so the local
        // defaults are there from the start.
        private HighlightsAbTest()
        {
            InitWithLocalData();
        }

        /// <summary>
        /// The product the user is offered: the product segment's id for this platform's store.
        /// </summary>
        public string GetProductId()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return googleProductIds[productSegment];
            }
            return appleProductIds[productSegment];
        }

        public int GetFreeTrialPeriodInDays()
        {
            return freeTrialPeriodsInDays[productSegment];
        }

        /// <summary>
        /// Reads the cohorts from the remote configuration text (see the shape above).
        /// </summary>
        public void InitWithRemoteData(string json)
        {
            var abTest = (Json.Deserialize(json) as Dictionary<string, object>)["abTest"] as Dictionary<string, object>;

            controlCohort = Parse<Cohorts>(abTest["controlCohort"]);
            validCohorts = new Dictionary<Cohorts, CohortDefinition>();
            foreach (var entry in (Dictionary<string, object>)abTest["cohorts"])
            {
                var values = (Dictionary<string, object>)entry.Value;
                validCohorts[Parse<Cohorts>(entry.Key)] = new CohortDefinition
                {
                    flowSegment = Parse<FlowSegment>(values["flowSegment"]),
                    offerScreenSegment = Parse<OfferScreenSegment>(values["offerScreenSegment"]),
                    productSegment = Parse<ProductSegment>(values["productSegment"])
                };
            }

            appleProductIds = new Dictionary<ProductSegment, string>();
            googleProductIds = new Dictionary<ProductSegment, string>();
            pricesForGoogle = new Dictionary<ProductSegment, double>();
            freeTrialPeriodsInDays = new Dictionary<ProductSegment, int>();
            foreach (var entry in (Dictionary<string, object>)abTest["products"])
            {
                var segment = Parse<ProductSegment>(entry.Key);
                var product = (Dictionary<string, object>)entry.Value;
                appleProductIds[segment] = (string)product["apple"];
                googleProductIds[segment] = (string)product["google"];
                pricesForGoogle[segment] = Convert.ToDouble(product["priceGoogle"]);
                freeTrialPeriodsInDays[segment] = (int)(long)product["freeTrialDays"];
            }
            AssignCohort();
        }

        /// <summary>
        /// The defaults used when the remote configuration cannot be fetched.
        /// </summary>
        public void InitWithLocalData()
        {
            controlCohort = Cohorts.A;
            validCohorts = new Dictionary<Cohorts, CohortDefinition>
            {
                { Cohorts.A, new CohortDefinition { flowSegment = FlowSegment.B, offerScreenSegment = OfferScreenSegment.U, productSegment = ProductSegment.MONTHLY } },
                { Cohorts.B, new CohortDefinition { flowSegment = FlowSegment.E, offerScreenSegment = OfferScreenSegment.U, productSegment = ProductSegment.MONTHLY } },
                { Cohorts.C, new CohortDefinition { flowSegment = FlowSegment.F, offerScreenSegment = OfferScreenSegment.U, productSegment = ProductSegment.MONTHLY } },
                { Cohorts.D, new CohortDefinition { flowSegment = FlowSegment.B, offerScreenSegment = OfferScreenSegment.V, productSegment = ProductSegment.YEARLY } },
                { Cohorts.E, new CohortDefinition { flowSegment = FlowSegment.A, offerScreenSegment = OfferScreenSegment.W, productSegment = ProductSegment.MONTHLY } }
            };
            appleProductIds = new Dictionary<ProductSegment, string> { { ProductSegment.MONTHLY, "subscription_monthly" }, { ProductSegment.YEARLY, "subscription_yearly" } };
            googleProductIds = new Dictionary<ProductSegment, string> { { ProductSegment.MONTHLY, "subscription_monthly" }, { ProductSegment.YEARLY, "subscription_yearly" } };
            pricesForGoogle = new Dictionary<ProductSegment, double> { { ProductSegment.MONTHLY, 7.99 }, { ProductSegment.YEARLY, 59.99 } };
            freeTrialPeriodsInDays = new Dictionary<ProductSegment, int> { { ProductSegment.MONTHLY, 7 }, { ProductSegment.YEARLY, 3 } };
            AssignCohort();
        }

        /// <summary>
        /// Keeps the stored cohort while it is valid, else draws one; then takes its segments.
        /// </summary>
        private void AssignCohort()
        {
            cohort = Parse<Cohorts>(CustomPlayerPrefs.GetString(KEY_COHORT, Cohorts.UNSET.ToString()));
            if (!validCohorts.ContainsKey(cohort))
            {
                cohort = new List<Cohorts>(validCohorts.Keys)[UnityEngine.Random.Range(0, validCohorts.Count)];
                CustomPlayerPrefs.SetString(KEY_COHORT, cohort.ToString());
            }
            flowSegment = validCohorts[cohort].flowSegment;
            offerScreenSegment = validCohorts[cohort].offerScreenSegment;
            productSegment = validCohorts[cohort].productSegment;
        }

        public void SetCohortWithString(string cohort)
        {
            this.cohort = Parse<Cohorts>(cohort);
        }

        public void SetFlowCohortWithString(string flowSegment)
        {
            this.flowSegment = Parse<FlowSegment>(flowSegment);
        }

        public void SetOfferScreenCohortWithString(string offerScreenSegment)
        {
            this.offerScreenSegment = Parse<OfferScreenSegment>(offerScreenSegment);
        }

        public void SetProductCohortWithString(string productSegment)
        {
            this.productSegment = Parse<ProductSegment>(productSegment);
        }

        private static T Parse<T>(object name)
        {
            return (T)Enum.Parse(typeof(T), (string)name);
        }
    }
}
