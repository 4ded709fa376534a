/*
 * Turns a gateway result code into a readable message. The first argument picks a table (Code,
 * Reason, Verify or Reverse), and the second is looked up in it by exact string match. An
 * unmatched type or code falls out of the switches to the final empty-string return, so callers
 * get a message or an empty string, never null.
 */
namespace Nop.Plugin.Payments.LandeRel
{
    /// <summary>
    /// Stateless helper with no fields, so the method can be called from any thread.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Two nested switches decide the result: codeType selects the table and code selects the
        /// entry. ErrorCode("Code", "Declined") returns "Payment failed.", while ErrorCode("code",
        /// "Declined") finds no table because matching is case-sensitive.
        /// </summary>
        public static string ErrorCode(string codeType = "", string code = "")
        {
            // A C# switch on a string uses ordinal equality, so casing, spacing and trailing
            // periods must match exactly. A null codeType matches no case and goes straight to the
            // final return.
            switch (codeType)
            {
                // Short status words with no prefix: "Transacted" maps to "Transacted." and
                // "Unknown" to the cancelled message.
                case "Code":
                    switch (code)
                    {
                        case "Declined":
                            return "Payment failed.";
                        case "Transacted":
                            return "Transacted.";
                        case "Unknown":
                            return "Payment cancelled.";
                        case "Exception":
                            return "Payment exception.";
                    }
                    // Each inner switch ends in break rather than return, so an unknown code for a
                    // known type still reaches the shared return at the end.
                    break;
                // Reason codes carry their category inside the text: a "(Decline)" or
                // "(Exception)" prefix, or a section name such as ShabaNumber or Accounts followed
                // by " - ". The whole string, prefix and final period included, is the key.
                case "Reason":
                    switch (code)
                    {
                        // "None" is also a key in the Verify and Reverse tables, each with its own
                        // message, so the same code reads differently depending on codeType.
                        case "None":
                            return "Successful transaction.";
                        case "(Decline)Invalid request.":
                            return "Declined because it was not possible to proceed with the transaction as general problems related to the server have occurred.";
                        case "(Decline)Invalid card number.":
                            return "Declined because the card number is wrong due to digital issues.";
                        case "(Decline)Expired or invalid Token.":
                            return "Declined because due to illegal account due to insufficient balance or inconsistency of information with the bank.";
                        case "(Decline)Canceled by acceptor.":
                            return "Declined because of the transactions disapproval by the bank for a reason.";
                        case "(Decline)Other reason.":
                            return "Declined due to other reasons.";
                        case "(Decline)Validation Error.":
                            return "Declined due to Validation Errors";
                        case "(Decline)Valid authorized model not found.":
                            return "Declined due to Lock in app settings";
                        // Exception entries start here. "(Exception)Financial system." and
                        // "(Exception)Invalid BankKey." return the same text, so the message alone
                        // does not tell those two codes apart.
                        case "(Exception)Financial system.":
                            return "The financial system has returned an unfamiliar error.";
                        case "(Exception)Invalid SystemCode.":
                            return "SystemCode is incorrect due to incorrect programming.";
                        case "(Exception)Invalid BankKey.":
                            return "The financial system has returned an unfamiliar error.";
                        case "(Exception)Invalid firmware.":
                            return "The firmware is incorrect.";
                        case "(Exception)Invalid transaction record.":
                            return "It is mostly programming errors that cause the transaction record to be incorrect.";
                        case "(Exception)Incorrect DLL.":
                            return "ٍThe DLL is incorrect due to physical disk failure or incorrect installation.";
                        case "(Exception)Multiple bank account.":
                            return "The payment port is connected to several Sepah Bank accounts at the same time, therefore, incorrect account will be applied.";
                        case "(Exception)Invalid import sheba.":
                            return "Sheba account is applied wrongly due to programming or administrative panel.";
                        case "(Exception)Invalid settlement account.":
                            return "The account number of the order is applied wrongly.";
                        case "(Exception)Network problem.":
                            return "The error is related to the network of the host and the server.";
                        case "(Exception)Financial system exception.":
                            return "The financial system has returned an unusual error.";
                        case "(Exception)CAHCE exception.":
                            return "CAHCE error due to lack of communication with the banking system.";
                        case "(Exception)Not parsed Ipg Response.":
                            return "The function expects a response from the bank , but it receives unexpected data from the bank.";
                        case "(Exception)Not ordered card number.":
                            return "Card Number Mismatch Error";
                        case "(Exception)NotToday transaction.":
                            return "Transaction is performed at the wrong time.";
                        case "(Exception)Is reversed or canceled.":
                            return "Transaction is not valid due to canceled status, acceptance or settlement error.";
                        case "(Exception)Is settled or reversed.":
                            return "Transaction Incompatible with system status.";
                        case "(Exception)Invalid amount.":
                            return "Transaction with negative amount or fraudulent.";
                        case "(Exception)Invalid Configuration.":
                            return "Port not configured correctly.";
                        case "(Exception)Report Service Exception.":
                            return "Error of OutOfMemory";
                        case "(Exception)Invalid messageID.":
                            return "Incomplete transaction.";
                        case "(Exception)Shahkar did not match.":
                            return "Iranian National Code mismatch with mobile number in Electronic Identification System (SHAHKAR) of the Ministry of Communications and Information Technology.";
                        case "(Exception)It is already reversed.":
                            return "Login to the panel is done by default user and password.";
                        // From here on, keys have no bracketed prefix and must be passed without
                        // one.
                        case "The number of receivers is more than acceptable.":
                            return "Exceeding the maximum number of 15 accounts in one transaction";
                        // ShabaNumber keys use "ShabaNumber - " with a space on each side of the
                        // dash before the detail text.
                        case "ShabaNumber - Account not tagged.":
                            return "Sheba Number; The specified account does not belong to a Sepah branch.";
                        case "ShabaNumber - Inactive account.":
                            return "Sheba Number; The specified account is inactive and does not have authority to settle.";
                        case "ShabaNumber - Locked down next day.":
                            return "Sheba Number; Because the account is approved after working hours, the settlement operation can only be done the next day.";
                        case "ShabaNumber - The document number is duplicated.":
                            return "Sheba Number; The operation number requested is repeated and the transaction has already been done.";
                        case "ShabaNumber - Document number does not exist.":
                            return "Due to incorrect programming using the Send Sheba function, the submitted account number will be in the form of account.";
                        case "ShabaNumber - Complete balance does not support.":
                            return "Sheba account number; A transaction has been made to empty the account balance, and Bank Sepah Administrative Systems do not allow this type of account.";
                        // Accounts keys follow the same "Accounts - " pattern and also end in a
                        // period.
                        case "Accounts - Not active.":
                            return "Accounts; one of the destination account is inactive";
                        case "Accounts - Serial operation is not valid.":
                            return "Accounts; there are some problems in the widget files or DLL of the payment gateway program.";
                        case "Accounts - Exceeding 3 trials.":
                            return "Accounts; The Account is frozen due to exceeding three times for the constraint condition of the account.";
                        case "Accounts - Exceeding 12 Hours.":
                            return "Accounts; Because of the constraints, the account is temporarily deactivated until 12 hours.";
                        case "Accounts - Exceeding of 1 hour.":
                            return "Accounts; Because of the constraints, the account is temporarily deactivated until 1 hour.";
                        case "Accounts - Account does not exist.":
                            return "Accounts; The Account does not exist.";
                        // Token, signing and timeout keys are bare sentences ending in a period,
                        // with no category prefix.
                        case "Token in not accessible.":
                            return "Switch or Data channel Fault, Problem in Banking System or Incorrect setting and configuration of MerchantID, TerminalID and Switch Key in the Merchant Portal.";
                        case "Invalid security key for signing MetaData.":
                            return "So-called IsMan Data (Device Data); Invalid data submitted or controlled interference.";
                        case "Response timeout.":
                            return "The waiting time has passed and the response from Sepah has not been received.";
                        case "The reverse sent timeout.":
                            return "Hold on time for receiving the reverse response has expired and no response has been received from Sepah.";
                    }
                    break;
                // Verify keeps its own table. A code shared with Reverse, such as
                // "(Decline)Security problem.", returns a different message depending on which
                // type is passed.
                case "Verify":
                    switch (code)
                    {
                        // Unlike its English neighbours, this entry returns non-English text, so
                        // one table can give mixed-language messages.
                        case "None":
                            return "نتیجه تراکنش صحیح است.";
                        case "(Decline)Source bank.":
                            return "Denied by bank, please contact bank.";
                        case "(Decline)Not Accepted by processor.":
                            return "Denied due to incorrect configuration or switch issue or bank connection or Denied due to mismatch with the administrator’s configuration.";
                        case "(Decline)Security problem.":
                            return "Rejected by bank due to cryptographic error or security-related problems.";
                        case "(Decline)Official error.":
                            return "Error due to not allowing concurrent items by the bank.";
                        case "(Decline)Target bank.":
                            return "Rejected by the bank due to an invalid target bank account.";
                        case "(Decline)Shaparak.":
                            return "Rejected by ShetabBank due to incorrect programming or switch error.";
                        case "(Decline)Time out.":
                            return "The timeout is expired and the response of the transaction is not received.";
                        case "(Decline)Finance system.":
                            return "Denied by the banking system due to an unfamiliar response";
                    }
                    break;
                // Reverse adds the unprefixed keys "NotProcessed." and "Processed.", and each must
                // include its trailing period to match.
                case "Reverse":
                    switch (code)
                    {
                        case "None":
                            return "Successful transaction.";
                        case "NotProcessed.":
                            return "Reverse is not processed but is recorded.";
                        case "Processed.":
                            return "The reverse is processed and the money is transferred to the credit of the customer.";
                        case "(Decline)Source bank.":
                            return "Denied by the bank of the credit originator.";
                        case "(Decline)Processor.":
                            return "Rejected due to switch or configuration mismatch.";
                        case "(Decline)Security problem.":
                            return "Disapproved due to cryptographic error or problems related to transaction security or incorrect internet setting.";
                        case "(Decline)Official error.":
                            return "Because in the bank must be completed transactions.";
                        case "(Decline)Target bank.":
                            return "Rejected by the target bank due to incorrect account.";
                        case "(Decline)Shaparak.":
                            return "ShetabBanl unfamiliar error";
                        case "(Decline)Time out.":
                            return "The time is executed (if you've tried more than three times - normally, you won't get there, time is 120 seconds.)";
                        case "(Decline)Finance system.":
                            return "Rejection by the bank due to an unfamiliar error";
                    }
                    break;
            }
            // Reached for an unknown codeType, or through an inner break for an unknown code under
            // a known type.
            return "";
        }
    }
}
