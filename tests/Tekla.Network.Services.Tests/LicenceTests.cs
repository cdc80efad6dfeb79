/*
 * Checks the trial licence kept under the current user's registry. Each composition of the
 * services counts as one start, and a fixed allowance of starts ends the trial. Damaged or missing
 * registry data counts as expired, and a refused activation leaves the trial running. Each test
 * uses its own key and deletes the key tree afterwards, passing false so that a key never created
 * does not throw.
 */
using System;
using Microsoft.Win32;
using Tekla.ArrowheadOnline.Client;
using Xunit;

namespace Tekla.Network.Services.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void TrialAllowsTenStartsThenExpires()
        {
            string key = Services.NewRegistryKey();
            try
            {
                // Each iteration composes new services, which counts one more start. With
                // AllowedStartUps of 10, start 3 leaves 7, and start 12 leaves Math.Max(0, -2) = 0
                // with the trial expired.
                for (int start = 1; start <= 12; start++)
                {
                    using (var services = new Services(key))
                    {
                        var licence = services.Get<IApplicationLicense>();
                        Assert.False(licence.IsActivated);
                        Assert.Equal(start, licence.EvaluationStartUpsUsed);
                        Assert.Equal(Math.Max(0, EvaluationStatus.AllowedStartUps - start), licence.EvaluationStartUpsLeft);
                        Assert.Equal(start > EvaluationStatus.AllowedStartUps, licence.HasEvaluationExpired);
                    }
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }
        }

        [Fact]
        public void UnreadableTrialDataCountsAsExpired()
        {
            string key = Services.NewRegistryKey();
            try
            {
                using (RegistryKey values = Registry.CurrentUser.CreateSubKey(key))
                {
                    // The stored value breaks off in the middle of an element, so it cannot be
                    // parsed as trial data.
                    values.SetValue("ActivationRequiredData", "<EvaluationStatus><NumberOfStartUps>");
                }
                using (var services = new Services(key))
                {
                    var licence = services.Get<IApplicationLicense>();
                    Assert.True(licence.HasEvaluationExpired);
                    Assert.Equal(0, licence.EvaluationStartUpsLeft);
                }
                // A second start must still be expired, so the unreadable value is not replaced by
                // a fresh trial.
                using (var services = new Services(key))
                {
                    Assert.True(services.Get<IApplicationLicense>().HasEvaluationExpired);
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }
        }

        [Fact]
        public void TrialWithoutItsRegistryKeyCountsAsExpired()
        {
            // A null key leaves nowhere to read or store the trial, and this also counts as
            // expired.
            using (var services = new Services(null))
            {
                Assert.True(services.Get<IApplicationLicense>().HasEvaluationExpired);
            }
        }

        [Fact]
        public void ActivationIsRefusedAndTheTrialGoesOn()
        {
            string key = Services.NewRegistryKey();
            try
            {
                using (var services = new Services(key))
                {
                    var licence = services.Get<IApplicationLicense>();
                    // Activation fails with the verification status code, and the start count
                    // stays at one.
                    var error = Assert.Throws<NetworkServiceException>(() => licence.Activate());
                    Assert.Equal("ActivationKeyVerificationError", error.StatusCode);
                    Assert.False(licence.IsActivated);
                    Assert.Equal(1, licence.EvaluationStartUpsUsed);
                    Assert.Equal(EvaluationStatus.AllowedStartUps - 1, licence.EvaluationStartUpsLeft);
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }
        }
    }
}
