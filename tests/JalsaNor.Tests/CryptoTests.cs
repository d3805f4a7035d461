/*
 * Tests the two envelope ciphers, for the cloud API and the update API. Each must round-trip a
 * model's action and value, and must turn both an envelope whose VariationTime is 11 seconds old
 * and text that is not a cipher into null rather than an exception. The cloud test builds its
 * stale envelope with UpdateCrypto's string overload, so it depends on RalroNiaCrypto.Decrypt
 * reading that output. The last test checks that the password hash is deterministic.
 */
using System;
using MelsaLix.Helper;
using MelsaLix.Models;
using Newtonsoft.Json;
using UpdateHandler.Helpers;
using Xunit;

namespace JalsaNor.Tests
{
    /// <summary>
    /// The envelope cipher of the cloud API and of the update API, and its age limit.
    /// </summary>
    public class CryptoTests
    {
        [Fact]
        public void CloudEnvelopeRoundTripsAndAStaleAnswerIsRefused()
        {
            var model = new CryptoModel { ApiAction = CryptoModel.APIActionMode.SignInRequest, ModelValue = "{\"CellPhoneNumber\":\"09120000000\"}" };
            // The wire string must not carry the model's value in plain form, so the phone number
            // in ModelValue is searched for.
            string wire = RalroNiaCrypto.Encrypt(model);
            Assert.DoesNotContain("09120000000", wire);

            // Decrypt returns a CryptoModel whose action and value are compared field by field
            // with the original.
            CryptoModel back = RalroNiaCrypto.Decrypt(wire);
            Assert.Equal(CryptoModel.APIActionMode.SignInRequest, back.ApiAction);
            Assert.Equal(model.ModelValue, back.ModelValue);

            // Eleven seconds back puts the envelope's time outside the age limit these tests
            // expect Decrypt to enforce.
            model.VariationTime = DateTime.UtcNow.AddSeconds(-11);
            // The model is serialized here and encrypted through the string overload, so the
            // back-dated VariationTime goes into the envelope as set.
            string stale = UpdateCrypto.Encrypt(JsonConvert.SerializeObject(model), UpdateCrypto.PassPhrase);
            Assert.Null(RalroNiaCrypto.Decrypt(stale));
            // Input that is not an envelope also yields null instead of throwing.
            Assert.Null(RalroNiaCrypto.Decrypt("not a cipher text"));
        }

        [Fact]
        public void UpdateEnvelopeRoundTripsAndAStaleAnswerIsRefused()
        {
            var model = new UpdateHandler.Models.CryptoModel { ApiAction = UpdateHandler.Models.CryptoModel.APIActionMode.DeviceUpdateRequest, ModelValue = "v1" };
            UpdateHandler.Models.CryptoModel back = UpdateCrypto.Decrypt(UpdateCrypto.Encrypt(model));
            Assert.Equal(UpdateHandler.Models.CryptoModel.APIActionMode.DeviceUpdateRequest, back.ApiAction);
            Assert.Equal("v1", back.ModelValue);

            // The same stale check on the update side: a model 11 seconds old is encrypted and
            // decryption must give null.
            model.VariationTime = DateTime.UtcNow.AddSeconds(-11);
            Assert.Null(UpdateCrypto.Decrypt(UpdateCrypto.Encrypt(JsonConvert.SerializeObject(model), UpdateCrypto.PassPhrase)));
        }

        [Fact]
        public void PasswordHashIsStableAndDiffersPerPassword()
        {
            // Two calls on the same input must agree, so the hash can be compared with a stored
            // one; different passwords must give different strings.
            Assert.Equal(RalroNiaCrypto.GetHashString("secret1"), RalroNiaCrypto.GetHashString("secret1"));
            Assert.NotEqual(RalroNiaCrypto.GetHashString("secret1"), RalroNiaCrypto.GetHashString("secret2"));
        }
    }
}
