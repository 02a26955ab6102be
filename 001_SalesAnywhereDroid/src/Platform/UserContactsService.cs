/*
 * Reads phone numbers and display names from the Android contacts provider on a background thread
 * and returns one PhoneContact for each distinct non-empty number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Database;
using Android.Net;
using Android.Provider;
using SalesAnywhere.Interface;
using SalesAnywhere.Model.Class;

namespace SalesAnywhere.Droid.Platform
{
    public class UserContactsService : IUserContactsService
    {
        public async Task<IEnumerable<PhoneContact>> GetAllContacts()
        {

            var contactList = new List<PhoneContact>();
            // The phone data URI yields one row per phone number, so a contact with two numbers
            // produces two rows.
            Android.Net.Uri ContactUri = ContactsContract.CommonDataKinds.Phone.ContentUri;
            string[] projection = { ContactsContract.Contacts.InterfaceConsts.Id, ContactsContract.Contacts.InterfaceConsts.DisplayName, ContactsContract.CommonDataKinds.Phone.Number };
            await Task.Run(() =>
            {
                ICursor cursor = Application.Context.ContentResolver.Query(ContactUri, projection, null, null, null);
                if (cursor.MoveToFirst())
                {
                    do
                    {
                        var user = new PhoneContact();
                        // Columns are looked up by position in projection: index 2 is the number
                        // and index 1 is the display name.
                        string number = cursor.GetString(cursor.GetColumnIndex(projection[2]));
                        user.PhoneNumber = number;
                        user.Name = cursor.GetString(cursor.GetColumnIndex(projection[1]));
                        // Numbers are compared as exact strings, so "555 1234" and "5551234" are
                        // both kept; the Any scan makes the check cost grow with the list size.
                        if (!string.IsNullOrEmpty(number) && !contactList.Any(x => x.PhoneNumber == user.PhoneNumber))//Skip empty numbers and avoid duplicate entries
                        {
                            contactList.Add(user);
                        }
                    } while (cursor.MoveToNext());
                }
            });
            // Returned only after the background loop has finished; the list is empty when the
            // query returns no rows.
            return contactList;
        }
    }
}
