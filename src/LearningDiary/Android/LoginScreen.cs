/*
 * Signs a user in. The email and password fields must both have text; then they are posted to the
 * authenticate endpoint. On success the user's details are saved as local settings and the screen
 * closes with an OK result; otherwise an alert explains why sign-in failed. The keyboard's Done
 * action and the login button both lead to AttemptLogin. The request completes through a callback,
 * so every view change inside it goes through RunOnUiThread.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using RestSharp;
using GarraTro.RestModels.Responses;
using LearningDiary.Common;


namespace LearningDiary.Android
{
    [Activity(Label = "Log in to your account")]
    public class LoginScreen : Activity
    {
        #region Activity

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Login);

            // Hide wait text until needed
            FindViewById<TextView>(Resource.Id.labelWait).Visibility = ViewStates.Invisible;

            // Attempt to login when user selects Done (keyboard)
            var inputPass = FindViewById<EditText>(Resource.Id.inputPass);
            inputPass.Typeface = global::Android.Graphics.Typeface.Default;
            inputPass.SetImeActionLabel("OK", ImeAction.Done);
            inputPass.EditorAction += (object sender, TextView.EditorActionEventArgs e) =>
            {
                // Only the Done action is consumed. Any other editor action is left unhandled for
                // default processing.
                e.Handled = false;
                if (e.ActionId == ImeAction.Done)
                {
                    AttemptLogin();
                    e.Handled = true;
                }
            };

            // Select email field
            FindViewById<EditText>(Resource.Id.inputEmail).RequestFocus();

            // Attempt to login when user selects Login (button)
            FindViewById<Button>(Resource.Id.buttonLogin).Click += (object sender, EventArgs e) =>
            {
                AttemptLogin();
            };
        }

        #endregion

        #region LoginScreen

        /// <summary>
        /// Empty or whitespace fields end here with a centred toast and no request. Otherwise the
        /// wait label stays visible until the reply arrives or the network check fails.
        /// </summary>
        protected void AttemptLogin()
        {
            var inputPass = FindViewById<EditText>(Resource.Id.inputPass);
            var inputEmail = FindViewById<EditText>(Resource.Id.inputEmail);
            var labelWait = FindViewById<TextView>(Resource.Id.labelWait);

            if (String.IsNullOrWhiteSpace(inputEmail.Text) || String.IsNullOrWhiteSpace(inputPass.Text))
            {
                var tip = Toast.MakeText(this, "Please fill in your email and password from the LansaFen website", ToastLength.Long);
                tip.SetGravity(GravityFlags.Center, 0, 0);
                tip.Show();
                return;
            }

            labelWait.Visibility = ViewStates.Visible;

            if (Common.Helpers.IsNetworkAvailable())
            {
                var client = new RestClient(Common.Statics.ApiUrl);
                var req = new RestRequest("authenticate", Method.POST);
                // Both values are added as request parameters of the POST.
                req.AddParameter("email", inputEmail.Text );
                req.AddParameter("password", inputPass.Text );

                // response.Data holds the deserialized AuthenticateResponse, or null if the body
                // couldn't be read as one. The checks below treat null as a server error.
                client.ExecuteAsync<AuthenticateResponse>(req, response =>
                {
                    var auth = response.Data;

                    RunOnUiThread(() =>
                    {
                        labelWait.Visibility = ViewStates.Invisible;

                        // Success needs a parsed reply with PasswordCorrect set. The saved Name
                        // joins first and last name with a space.
                        if (auth != null && auth.PasswordCorrect)
                        {
                            // Save all the users details as local settings
                            var settings = new LearningDiary.Common.Settings()
                                           {
                                                LoggedIn = true,
                                                ApiKey = auth.UserDetails.ApiKey,
                                                UserId = auth.UserDetails.UserId,
                                                Email = auth.UserDetails.Email,
                                                Name = auth.UserDetails.FirstName + " " + auth.UserDetails.LastName,
                                                ProfessionId = auth.UserDetails.ProfessionId
                                           };
                            settings.Save();

                            // The OK result tells the calling activity that sign-in succeeded.
                            SetResult(Result.Ok);
                            Finish();
                        }
                        else
                        {
                            string title;
                            string message;

                            // Failure reasons are tested in order: unparsed reply or non-200
                            // status, then lockout, then a known email with a wrong password, else
                            // an unknown email. A 500 status with a parsed body still shows
                            // "Server error".
                            if (auth == null || response.StatusCode != System.Net.HttpStatusCode.OK)
                            {
                                title = "Server error";
                                // Appending an empty string turns a null body into empty text.
                                message = response.Content + "";
                            }
                            else if (auth.LockedOut)
                            {
                                title = "Account locked";
                                message = "Your account has been temporarily locked due to too many failed logins. Please try again in 10 minutes.";
                            }
                            else if (auth.EmailExists)
                            {
                                title = "Please try again";
                                message = "Your email address was found but that password is incorrect";
                            }
                            else
                            {
                                title = "Please try again";
                                message = "Your email address wasn't found on LansaFen";
                            }

                            var alert = new AlertDialog.Builder(this);
                            alert.SetTitle(title);
                            alert.SetMessage(message);
                            // The OK button only dismisses the dialog, and the user stays on the
                            // login screen.
                            alert.SetNeutralButton("OK", (senderAlert, args) =>
                            {
                            });

                            //run the alert in UI thread to display in the screen
                            Dialog dialog = alert.Create();
                            dialog.Show();
                        }
                    });
                });
            }
            else
            {
                // Without a network no request is made, so the wait label is hidden here instead
                // of in the callback.
                labelWait.Visibility = ViewStates.Invisible;

                var alert = new AlertDialog.Builder(this);
                alert.SetTitle("No network connection");
                alert.SetMessage("You are not connected to the internet at the moment.");
                alert.SetNeutralButton("OK", (senderAlert, args) =>
                {
                });

                //run the alert in UI thread to display in the screen
                Dialog dialog = alert.Create();
                dialog.Show();
            }
        }

        #endregion

    }
}
