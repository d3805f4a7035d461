using System;
using System.Collections.Concurrent;
using System.Threading;
using MelsaLix;
using MelsaLix.Models.APIModel;
using Xunit;

namespace JalsaNor.Tests
{
    /// <summary>
    /// APIClient requests that the app sends at once from two threads, as the home screen's silent
    /// sign-in (which fetches the UAP code the backup is kept under) and the Me tab's profile request do.
    /// </summary>
    [Collection("Cloud")]
    public class RequestTests
    {
        [Fact]
        public void ASignInSentAlongsideAProfileRequestIsAnsweredAsASignIn()
        {
            string phone = TestCloud.Register("secret1");
            var api = APIClient.Instance;
            var signIns = new BlockingCollection<ServerMessageModel>();
            APIClientEvents.APIClientServerSignInResponseEvent heard = (s, e) => signIns.Add(e.GetInfo());
            api.ServerSignInResponseEvent += heard;
            try
            {
                for (int i = 0; i < 3; i++)
                {
                    var together = new Barrier(2);
                    var signIn = new Thread(() => { together.SignalAndWait(); api.SignInRequest(phone, "secret1"); });
                    var profile = new Thread(() => { together.SignalAndWait(); api.GetProfileInfo(phone); });
                    signIn.Start();
                    profile.Start();
                    signIn.Join();
                    profile.Join();
                    Assert.True(signIns.TryTake(out ServerMessageModel answer, TimeSpan.FromSeconds(10)), "no answer");
                    Assert.Equal(ServerMessageModel.ServerResponseCode.Succeed, answer.ResponseCode);
                }
            }
            finally
            {
                api.ServerSignInResponseEvent -= heard;
            }
        }
    }
}
