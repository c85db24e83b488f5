/*
 * Checks the school side of the app: login, password reset and change, registration, the home page
 * links, the profile photo upload, students and their exam results, quick contacts, notices, and
 * the cached lists shown while the server is down. Tests drive the phone with text commands
 * through PhoneTest and compare the rendered screen text. Several also check every query string
 * the server has received so far, so that passwords and personal details never travel in a
 * requested address.
 */
using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace ralvoria.Tests
{
    public class SchoolTests : PhoneTest
    {
        [Fact]
        public void LoginDeniesBadCredentialsAndGoodOnesReachHome()
        {
            // A wrong password is denied. After OK the right one reaches home. Neither password
            // may appear in any address the app requested.
            Assert.Contains("Permission Denied", LogIn(password: "wrong"));
            Do("OK");
            Assert.Contains("WELCOME  ::  JANE DOE", LogIn());
            AssertNoAddressHolds("wrong", "jane123");
        }

        [Fact]
        public void ResetPasswordAsksThenConfirms()
        {
            // Reset asks for confirmation first, and Yes completes it.
            Assert.Contains("Do you want to RESET your password?", Do("tap Forgot Password?"));
            Assert.Contains("Password Reset Completed", Do("Yes"));
        }

        [Fact]
        public void LoggedInUserGoesStraightHomeAfterARestart()
        {
            LogIn();
            // The data folder is reused by Restart, so a logged-in user skips the login page when
            // the app starts again.
            Assert.Contains("WELCOME  ::  JANE DOE", Restart());
        }

        [Fact]
        public void LoginLinksOpenFeaturesTermsAndRegister()
        {
            // The extra links stay hidden until More Options is tapped.
            Assert.DoesNotContain("button: App Features", Phone.Screen());
            Assert.Contains("button: App Features", Do("tap More Options"));
            Assert.Contains("APP FEATURES", Do("tap App Features"));
            Assert.Contains("TERMS AND CONDITIONS", Do("back", "tap Terms and Conditions"));
            Assert.Contains("== New Parent Account ==", Do("back", "tap Register"));
        }

        /// <summary>
        /// Fills the registration form with fixed details but does not submit it. Only the email
        /// and the confirmation vary, so each test can break one check at a time.
        /// </summary>
        string FillRegistration(string email, string confirm) => Do(
            "tap New Parent? Create Account",
            "type txt_fullnames Samuel Kato Mugisha",
            "type txt_email " + email,
            "type txt_phone_contact 256701234567",
            "type txt_password abc123",
            "type txt_confirmpassword " + confirm,
            "type txt_job Teacher",
            "type txt_phy_address Kireka");

        [Fact]
        public void RegisterRefusesInvalidDataMismatchedPasswordsAndUnacceptedTerms()
        {
            // The checks run in order: a bad email fails first, then a mismatched confirmation,
            // and only valid, matching data reaches the terms check.
            FillRegistration("not-an-email", "abc123");
            Assert.Contains("Data Error", Do("tap Register"));
            Do("OK", "type txt_email sam.kato@example.com", "type txt_confirmpassword abc124");
            Assert.Contains("Password Missmatch", Do("tap Register"));
            Do("OK", "type txt_confirmpassword abc123");
            Assert.Contains("You must accept Terms and Conditions first", Do("tap Register"));
        }

        [Fact]
        public void RegisterCreatesAnAccountThatLogsInAndRefusesTheSameEmailAgain()
        {
            FillRegistration("sam.kato@example.com", "abc123");
            // Registration must send none of the new user's password, name, phone number or
            // address in a requested address.
            Assert.Contains("Account Created", Do("tap Accept Terms and Conditions", "tap Register"));
            AssertNoAddressHolds("abc123", "Samuel", "256701234567", "Kireka");
            Assert.Contains("== Login ==", Do("Ok"));
            Assert.Contains("WELCOME  ::  SAMUEL KATO MUGISHA", LogIn("sam.kato@example.com", "abc123"));

            // After logging out, going back reaches the login page again, and registering the same
            // email a second time is refused.
            Do("tap Logout", "Yes", "back");
            FillRegistration("sam.kato@example.com", "abc123");
            Assert.Contains("already registered", Do("tap Accept Terms and Conditions", "tap Register"));
        }

        [Fact]
        public void HomeOpensItsPagesAndLogoutReturnsToLogin()
        {
            LogIn();
            // Each home link opens its site as a web line, and back returns home before the next
            // tap.
            Assert.Contains("web: https://school.example/", Do("tap School Website"));
            Assert.Contains("web: https://www.facebook.com/NorthfieldSchool/", Do("back", "tap Facebook"));
            Assert.Contains("web: https://twitter.com/NorthfieldSchool", Do("back", "tap Twitter"));
            Assert.Contains("== My Account ==", Do("back", "tap My Account"));
            Assert.Contains("== My Students ==", Do("back", "tap My Students"));
            Assert.Contains("== Notices ==", Do("back", "tap Notices"));
            Assert.Contains("KEY CONTACTS DIRECTORY", Do("back", "tap Quick Contacts"));

            // Answering No keeps the user logged in, so the navigation stack still holds only the
            // login page with the profile page on top.
            Do("back", "tap Logout", "No");
            var stack = ((MasterDetailPage)Phone.App.MainPage).Detail.Navigation.NavigationStack;
            Assert.Equal(new[] { typeof(Views.Login), typeof(Views.UserProfile) }, stack.Select(p => p.GetType()));
            Assert.Contains("== Login ==", Do("tap Logout", "Yes"));
            // After Yes, the logout also holds across a restart.
            Assert.Contains("== Login ==", Restart());
        }

        [Fact]
        public void MyAccountShowsTheUserAndUploadsTheCamerasPhoto()
        {
            LogIn();
            var account = Do("tap My Account");
            Assert.Contains("JANE DOE", account);
            Assert.Contains("256700111222", account);
            Assert.Contains("jane.doe@example.com", account);

            // The camera's answer is a file path in the phone data folder. The upload lands at a
            // fixed server address, which the page then shows as an image and which serves the
            // bytes written here.
            var photo = Path.Combine(data, "me.jpg");
            File.WriteAllText(photo, "a photo");
            Assert.Contains("camera", Do("tap Profile Photo"));
            Assert.Contains("Upload Completed", Do(photo));
            var address = ServerRoot + "/MOBILE/tosadmin/img/memberphotos/1_MyImage.jpg";
            Assert.Contains("image: " + address, Do("OK"));
            Assert.Equal("a photo", Fetch(address));

            Assert.Contains("== Password Change ==", Do("tap Change Password"));
            // The logout confirmation on this page answers with a Logout button rather than Yes.
            Assert.Contains("== Login ==", Do("back", "tap Logout", "Logout"));
        }

        [Fact]
        public void ChangePasswordChecksBothPasswordsThenTheNewOneLogsIn()
        {
            LogIn();
            // The command must match the button text exactly as the page shows it.
            Do("tap My Account", "tap Change Pasword", "type txt_curpassword jane123", "type txt_newpassword newpass1", "type txt_confirmpassword newpass2");
            // The two new passwords are compared first, so mismatched ones fail there. A wrong
            // current password then fails on its own check.
            Assert.Contains("Non-Matching Passwords", Do("tap Change Password"));
            Do("OK", "type txt_confirmpassword newpass1", "type txt_curpassword wrong11");
            Assert.Contains("Wrong Current Password", Do("tap Change Password"));
            Do("OK", "type txt_curpassword jane123");
            Assert.Contains("Password Changed Successfully", Do("tap Change Password"));
            // No current, new or wrong password may appear in a requested address.
            AssertNoAddressHolds("jane123", "newpass1", "wrong11");

            Do("OK", "back", "tap Logout", "Logout");
            // After the change, the old password is denied and the new one logs in.
            Assert.Contains("Permission Denied", LogIn());
            Assert.Contains("WELCOME", Do("OK", "type txt_password newpass1", "tap Login"));
        }

        [Fact]
        public void MyStudentsOpensProfileResultsOrComingSoon()
        {
            LogIn();
            var students = Do("tap My Students");
            // Only this user's students are listed, so another parent's student is missing from
            // the list and cannot be found by search either. Search matches name, student number
            // and class, ignores case, and an empty search text restores the list.
            Assert.Contains("- Alice Doe | S001 | Senior Three East", students);
            Assert.Contains("- Brian Doe | S014 | Senior One West", students);
            Assert.DoesNotContain("Grace Okello", students);
            var search = Do("type txtSearchText west");
            Assert.Contains("- Brian Doe", search);
            Assert.DoesNotContain("- Alice Doe", search);
            Assert.Contains("- Alice Doe", Do("type txtSearchText s001"));
            Assert.DoesNotContain("- Brian Doe", Do("type txtSearchText alice"));
            Assert.DoesNotContain("\n- ", Do("type txtSearchText Okello"));
            Assert.Contains("- Brian Doe", Do("type txtSearchText "));

            // Tapping a student opens a sheet whose choices lead to the profile, a coming-soon
            // alert, or the results.
            var profile = Do("tap Alice Doe", "View Student Profile");
            Assert.Contains("== Student Profile ==", profile);
            Assert.Contains("label: S001", profile);
            Assert.Contains("label: 14 May, 2010", profile);
            Assert.Contains("label: Boarding", profile);
            Assert.Contains("label: Nile", profile);

            Assert.Contains("Coming Soon", Do("back", "tap Brian Doe", "View Timetable"));
            Assert.Contains("RESULTS FOR Brian Doe [2022-S014]", Do("OK", "tap Brian Doe", "View Exam Results"));
        }

        [Fact]
        public void StudentResultsListTheChosenExamWithItsSummary()
        {
            LogIn();
            // Results load once year, term and exam are all picked. The rows show the subject,
            // paper, remark, initials, mark and grade for the chosen exam, and English must not
            // show.
            var results = Do("tap My Students", "tap Alice Doe", "View Exam Results", "pick txtYear 2026", "pick txtTerm 2", "pick txtExam Mid-Term");
            Assert.Contains("- Mathematics | Paper 1 | Excellent | Teacher Initials: MK | 82 | D1", results);
            Assert.Contains("- Physics | Paper 1", results);
            Assert.DoesNotContain("English", results);
            // The summary shows a total and two stream and class figure pairs.
            Assert.Contains("label: 152", results);
            Assert.Contains("label: Stream: 1, Class: 3", results);
            Assert.Contains("label: Stream: 41, Class: 118", results);

            // An exam with no results raises an alert, and after OK no rows from the previous exam
            // remain.
            Assert.Contains("No Data Available", Do("pick txtExam End of Term"));
            Assert.DoesNotContain("- Mathematics", Do("OK"));
        }

        [Fact]
        public void QuickContactsCallOrEmailTheContact()
        {
            LogIn();
            Assert.Contains("- Head Teacher | Mary Nankya | 256772000111 | head@school.example", Do("tap Quick Contacts"));
            // Call dials the contact's number with a leading plus, and Send Email opens a mail
            // link. Each appears among the opened lines.
            Do("tap Head Teacher", "Call");
            Assert.Contains("open: tel:+256772000111", Phone.Opened);
            Do("tap Bursar", "Send Email");
            Assert.Contains("open: mailto:bursar@school.example", Phone.Opened);

            var search = Do("type txtSearchText bursar");
            Assert.Contains("- Bursar | Ruth Achieng", search);
            Assert.DoesNotContain("- Head Teacher", search);
            Assert.Contains("- Director of Studies", Do("type txtSearchText MUKASA"));
            // Search does not look at the email column, so the mail domain matches no row.
            Assert.DoesNotContain("@school.example", Do("type txtSearchText school.example"));
            Assert.Contains("- Head Teacher", Do("type txtSearchText "));
        }

        [Fact]
        public void NoticesListTheSchoolsNotices()
        {
            LogIn();
            var notices = Do("tap Notices");
            // Notice rows show the title followed by a day-first date.
            Assert.Contains("- Visiting Day | Date: 20 November, 2026 |", notices);
            Assert.Contains("- School Fees Deadline |", notices);
        }

        [Fact]
        public void ListPagesShowTheirCachedListWhenTheServerIsDown()
        {
            // Visiting each list page while the server runs gives the app the chance to keep a
            // copy on the phone.
            LogIn();
            Do("tap Notices", "back", "tap Quick Contacts", "back");
            OpenFromMenu("Online Resources");
            Do("menu", "tap Shop", "tap Categories");

            // After the server stops and the app restarts, each page must show its earlier rows
            // with no loading marker.
            StopServer();
            Restart();
            // Checks one page: the expected row is present and the loading marker is absent.
            void ShowsCached(string screen, string row)
            {
                Assert.Contains(row, screen);
                Assert.DoesNotContain("[loading]", screen);
            }
            ShowsCached(Do("tap Notices"), "- Visiting Day");
            ShowsCached(Do("back", "tap Quick Contacts"), "- Head Teacher");
            ShowsCached(Do("back", "menu", "tap Online Resources"), "- Maths Practice Online");
            ShowsCached(Do("menu", "tap Shop", "tap Categories"), "- Kitenge Dresses");
        }
    }
}
