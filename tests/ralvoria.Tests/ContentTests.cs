using System;
using System.IO;
using Xunit;

namespace ralvoria.Tests
{
    public class ContentTests : PhoneTest
    {
        [Fact]
        public void ContentSubjectsListOnlyTheirLevelsSubjects()
        {
            // Each list row holds up to two subjects, so the three O Level subjects render as a
            // row of two and then a row of one. No A Level subject code may appear on this page.
            var o = OpenFromMenu("O Level Content");
            Assert.Contains("- CODE: 456 | Mathematics | CODE: 535 | Physics\n- CODE: 241 | History\n", o);
            Assert.DoesNotContain("P220", o);

            var a = OpenFromMenu("A Level Content");
            Assert.Contains("- CODE: P425 | Pure Mathematics | CODE: P220 | Economics\n", a);
            Assert.DoesNotContain("CODE: 456", a);
            // Tapping a subject opens that subject's content list.
            Assert.Contains("Economics CONTENT LIST", Do("tap Economics"));
        }

        [Fact]
        public void ContentListSearchesDownloadsAndOpensItsForms()
        {
            OpenFromMenu("O Level Content");
            Assert.Contains("- Algebra Notes for Senior Three | Uploaded By: Moses Kato", Do("tap Mathematics"));
            // Search ignores case, so upper-case text still finds the row, and an empty search
            // text brings the whole list back.
            Assert.Contains("- Algebra Notes", Do("type txtSearchText ALGEBRA"));
            Assert.DoesNotContain("- Algebra Notes", Do("type txtSearchText history"));
            Assert.Contains("- Algebra Notes", Do("type txtSearchText "));

            // Tapping a content row first asks to confirm the download. Yes then opens the file's
            // server address as a browser line, and fetching that address must return the file's
            // text.
            Assert.Contains("Download File?", Do("tap Algebra Notes for Senior Three"));
            Do("Yes");
            var address = ServerRoot + "/MOBILE/content/10001_Algebra_Notes.txt";
            Assert.Contains("browser: " + address, Phone.Opened);
            Assert.StartsWith("Algebra notes for Senior Three", Fetch(address));

            Assert.Contains("== Content Upload ==", Do("tap Add New Content"));
            Assert.Contains("== New Job Info ==", Do("back", "tap Add New Job"));
        }

        [Fact]
        public void ContentUploadNeedsAFileThenTheUploadShowsInItsSubject()
        {
            LogIn();
            OpenFromMenu("O Level Content");
            Do("tap History", "tap Add New Content");
            // Upload is refused while no file is chosen, and an empty answer to the file picker is
            // a file error rather than a selection.
            Assert.Contains("Upload Error!", Do("tap Upload File"));
            Assert.Contains("file picker", Do("OK", "tap Browse | Upload File"));
            Assert.Contains("File Error!", Do(""));

            // Picking the level fills the subject picker with that level's subjects and leaves it
            // with no choice made.
            Assert.Contains("picker txtSubject (Select Subject): -  items: Mathematics | Physics | History", Do("OK", "pick txt_level O Level"));
            var notes = Path.Combine(data, "Colonial_Rule.txt");
            File.WriteAllText(notes, "Notes on colonial rule");
            Do("type txtDetails Colonial Rule Revision Notes", "tap Browse | Upload File");
            Assert.Contains("File Selected :: Colonial_Rule.txt", Do(notes));
            // A chosen file is still refused until a subject is picked as well.
            Assert.Contains("Upload Error!", Do("OK", "tap Upload File"));
            Assert.Contains("File Transfer Completed!", Do("OK", "pick txtSubject History", "tap Upload File"));
            Assert.Contains("File Upload Complete!", Do("OK"));

            // The new row names the logged-in user as uploader. Its download address ends with the
            // local file name after a prefix, and it serves exactly the text written above.
            Assert.Contains("- Colonial Rule Revision Notes | Uploaded By: Jane Doe", Do("OK", "back"));
            Do("tap Colonial Rule Revision Notes", "Yes");
            // The index ^1 takes the last line in Opened, which is the download just confirmed.
            var browser = Phone.Opened[^1];
            Assert.EndsWith("_Colonial_Rule.txt", browser);
            Assert.Equal("Notes on colonial rule", Fetch(browser.Substring("browser: ".Length)));
        }

        [Fact]
        public void NewJobRefusesInvalidDataThenPostsAnAdvertTheJobListShows()
        {
            OpenFromMenu("O Level Content");
            Do("tap History", "tap Add New Job", "type txt_adtitle Chemistry Teacher Wanted", "type txtCurrSchool Kampala Parents School",
               "type txt_phone_contact call me", "type txtDetails A graduate teacher of chemistry", "type txtDeadline 2027-03-31");
            // A phone contact that is not digits makes the whole advert invalid. Once digits are
            // typed, the job list shows the number with a leading plus and the deadline with the
            // day first.
            Assert.Contains("Data Error", Do("tap Submit Advert"));
            Assert.Contains("Job Advert Posted", Do("OK", "type txt_phone_contact 256702555666", "tap Submit Advert"));

            Assert.Contains("- Chemistry Teacher Wanted | School: Kampala Parents School | Contacts: +256702555666 | Deadline: 31-03-2027",
                            Do("OK", "menu", "tap Job Adverts"));
        }

        [Fact]
        public void JobAdvertsListSchoolContactsAndDeadline()
        {
            Assert.Contains("- Mathematics Teacher Needed | School: Hillside High School | Contacts: +256701000111 | Deadline: 15-01-2027 |",
                            OpenFromMenu("Job Adverts"));
            Assert.Contains("== Content Upload ==", Do("tap Add New Content"));
            Assert.Contains("== New Job Info ==", Do("back", "tap Add New Job"));
        }

        [Fact]
        public void SubscriptionListsTheUsersPaymentsAndClosesTheAccount()
        {
            LogIn();
            var payments = OpenFromMenu("Subscription");
            // Only the logged-in user's payments are listed, in date order, with amounts grouped
            // by thousands. Another user's amount must not show.
            Assert.Contains("- Date: 10 January, 2026 | 150,000 UGX\n- Date: 05 July, 2026 | 50,000 UGX\n", payments);
            Assert.DoesNotContain("80,000", payments);
            Assert.Contains("- Date: 05 July, 2026 | 50,000 UGX", Do("tap Refresh Payments"));
            var search = Do("type txtSearchText july");
            Assert.Contains("- Date: 05 July, 2026", search);
            Assert.DoesNotContain("- Date: 10 January", search);
            // This search text is not in the displayed row, so search also matches a field the row
            // does not show.
            Assert.Contains("- Date: 10 January", Do("type txtSearchText ANNUAL"));
            Assert.DoesNotContain("- Date:", Do("type txtSearchText March"));
            Assert.Contains("- Date: 10 January, 2026 | 150,000 UGX\n- Date: 05 July", Do("type txtSearchText "));
            Assert.Contains("Payment & Subscription Info", Do("tap Subscription Information"));

            // With the server down, closing the account shows an error and OK returns to the
            // subscription page. A restart still reaches the home page, because the login is kept
            // on the phone.
            StopServer();
            Assert.Contains("Error!", Do("back", "tap Close Subscription", "Close Account"));
            Assert.Contains("== Subscription Info ==", Do("OK"));
            Assert.Contains("WELCOME", Restart());
            StartServer();

            // With the server back, closing succeeds and OK leads to the login page, where the
            // same credentials are then denied.
            Assert.Contains("Account Closed", Do("menu", "tap Subscription", "tap Close Subscription", "Close Account"));
            Assert.Contains("== Login ==", Do("OK"));
            Assert.Contains("Permission Denied", LogIn());
        }

        [Fact]
        public void OnlineResourcesSearchAndOpenTheirSite()
        {
            Assert.Contains("- Maths Practice Online | Website | Free algebra and geometry exercises", OpenFromMenu("Online Resources"));
            var search = Do("type txtSearchText video");
            Assert.Contains("- Science Videos", search);
            Assert.DoesNotContain("- Maths Practice Online", search);
            Assert.Contains("- National Library", Do("type txtSearchText LIBRARY"));
            Assert.Contains("- Maths Practice Online", Do("type txtSearchText "));
            // Tapping a resource opens its site as a web line.
            Assert.Contains("web: https://library.example", Do("tap National Library"));
        }

        [Fact]
        public void MyPhoneShowsThisMachine()
        {
            // The device page reads this machine. The name and OS version must match Environment,
            // and the battery must show as a whole percent.
            var phone = Do("menu", "tap Shop", "tap My Phone");
            Assert.Contains("Device Name :: " + Environment.MachineName, phone);
            Assert.Contains("Version :: " + Environment.OSVersion.Version, phone);
            Assert.Matches(@"Battery :: \d+%", phone);
        }
    }
}
