// The phone stand-in's console: prints the page on top, then takes one command a line (see README).
using System;
using System.IO;

var data = Environment.GetEnvironmentVariable("PHONE_DATA")
           ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "ralvoria-phone");
var phone = new Phone.Phone(data, Console.Out);
phone.Start();
Console.Write(phone.Screen());
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    try
    {
        phone.Do(line);
    }
    catch (Phone.PhoneException e)
    {
        Console.WriteLine("?? " + e.Message);
    }
    Console.Write(phone.Screen());
}
phone.Stop();
