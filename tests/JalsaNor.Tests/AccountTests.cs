using System;
using System.Collections.Concurrent;
using MelsaLix;
using MelsaLix.Models.APIModel;
using Xunit;
using static MelsaLix.Models.APIModel.ServerMessageModel;

namespace JalsaNor.Tests
{
    /// <summary>
    /// Account jobs through the project's APIClient against the cloud stand-in; the SMS code is read
    /// where the user would read it, from what the stand-in texted.
    /// </summary>
    [Collection("Cloud")]
    public class AccountTests : IDisposable
    {
        readonly APIClient api = APIClient.Instance;
        readonly BlockingCollection<ServerMessageModel> answers = new BlockingCollection<ServerMessageModel>();

        public AccountTests()
        {
            api.ServerSignUpResponseEvent += Got;
            api.ServerGetVerificationCodeResponseEvent += Got;
            api.ServerCheckVerificationCodeResponseEvent += Got;
            api.ServerSetPasswordResponseEvent += Got;
            api.ServerSignInResponseEvent += Got;
        }

        public void Dispose()
        {
            api.ServerSignUpResponseEvent -= Got;
            api.ServerGetVerificationCodeResponseEvent -= Got;
            api.ServerCheckVerificationCodeResponseEvent -= Got;
            api.ServerSetPasswordResponseEvent -= Got;
            api.ServerSignInResponseEvent -= Got;
        }

        void Got(object source, ServerResponseEvent e) => answers.Add(e.GetInfo());

        ServerResponseCode Ask(Action request)
        {
            request();
            Assert.True(answers.TryTake(out ServerMessageModel answer, TimeSpan.FromSeconds(10)), "no answer");
            return answer.ResponseCode;
        }

        static string NewPhone() => "0912" + Random.Shared.Next(10000000).ToString("D7");

        string Register(string password)
        {
            string phone = NewPhone();
            Assert.Equal(ServerResponseCode.Succeed, Ask(() => api.SignUpRequest(phone)));
            Ask(() => api.GetVerificationCodeRequest(phone));
            string code = TestCloud.Server.Accounts.SentCode(phone);
            Assert.Equal(ServerResponseCode.Successful, Ask(() => api.CheckVerificationCodeRequest(phone, code)));
            Assert.Equal(ServerResponseCode.Valid, Ask(() => api.SetPasswordRequest(phone, password)));
            return phone;
        }

        [Fact]
        public void A1_SignUpWithTheTextedCodeThenSignIn()
        {
            string phone = Register("secret1");
            Assert.Equal(ServerResponseCode.Succeed, Ask(() => api.SignInRequest(phone, "secret1")));
        }

        [Fact]
        public void WrongPasswordUnknownUserTakenPhoneAndWrongCodeAreRefused()
        {
            string phone = Register("secret1");
            Assert.Equal(ServerResponseCode.NotPass, Ask(() => api.SignInRequest(phone, "secret2")));
            Assert.Equal(ServerResponseCode.UserNotFound, Ask(() => api.SignInRequest(NewPhone(), "secret1")));
            Assert.Equal(ServerResponseCode.UserExist, Ask(() => api.SignUpRequest(phone)));
            Ask(() => api.GetVerificationCodeRequest(phone));
            string wrong = ((int.Parse(TestCloud.Server.Accounts.SentCode(phone)) + 1) % 1000000).ToString("D6");
            Assert.Equal(ServerResponseCode.VerificationCodeDontMatch, Ask(() => api.CheckVerificationCodeRequest(phone, wrong)));
        }
    }
}
