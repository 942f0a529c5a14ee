/*
 * Runs a mail-sending loop on its own thread, which the static constructor starts the first time
 * the class is used. Each pass opens a DbProvider in a RepeatableRead transaction and takes the
 * SMTP settings from the static cache, loading them from the database only when the cache is null.
 * It then builds an SmtpClient and sends each queued notification email. A sent email, or one with
 * no recipients, is deleted, and a failed send increments its fail count. The pass's deletes and
 * increments are committed together, or rolled back if an exception escapes, and the thread then
 * sleeps before the next pass.
 */
using System;
using System.Web;
using System.Configuration;
using System.Data;
using System.Net.Mail;
using System.Net;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for EmailController.
	/// </summary>
	public class EmailController
	{
		public EmailController()
		{
		}

		/// <summary>
		/// Milliseconds per unit of the SMTP server interval, and also the shortest sleep between
		/// passes.
		/// </summary>
		private static int BASETIME = 60000;
		
		/// <summary>
		/// Runs once, before the class is first used; the thread it starts is a default foreground
		/// thread that loops forever in SendEmail.
		/// </summary>
		static EmailController()
		{
			System.Threading.Thread myThread = new System.Threading.Thread(new System.Threading.ThreadStart(SendEmail));
			myThread.Start();	
		}
		
		/// <summary>
		/// Shared by the loop and by callers of the SmtpServer property. Once loaded it is reused
		/// on every pass, so settings changed in the database are not seen until this is replaced,
		/// or set to null so that the next pass reloads it.
		/// </summary>
		private static Dynamsoft.ITA.Business.SmtpServer m_objSmtpServer;
		public static Dynamsoft.ITA.Business.SmtpServer SmtpServer{
			get{return m_objSmtpServer;}
			set{m_objSmtpServer= value;}
		}

		private static void SendEmail()
		{
			// Kept across passes: when the interval is 0 nothing is sent and the previous sleep
			// time is reused, which is 60000 ms on the first pass.
			int sleepTime = 60000;
			
			while(true)
			{
				//Get a DB connection
				DbProvider objDbProvider = null;
				
				try
				{
					objDbProvider = new DbProvider();
					objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);
					
					#region Get SmtpServer
					Dynamsoft.ITA.Business.SmtpServer objSmtpServer = null;
					
					if (m_objSmtpServer != null)
					{
						objSmtpServer = m_objSmtpServer;
					}
					else
					{
						lock (typeof(EmailController))
						{
							objSmtpServer = new Dynamsoft.ITA.Business.SmtpServer(objDbProvider);
							m_objSmtpServer = objSmtpServer;
						}
					}
					#endregion
					
					#region Send Email
					if (objSmtpServer.GetIServerInternal() != 0) 
					{
						// The interval counts minutes. 5 gives 5 * 60000 = 300000 ms, 0 never
						// reaches this line, and a negative value such as -2 gives -120000, which
						// is raised to 60000.
						sleepTime = objSmtpServer.GetIServerInternal()*BASETIME;
						if (sleepTime < BASETIME)
							sleepTime = BASETIME;

						string strSmtpServerName = objSmtpServer.GetSmtpServerName();
						int nPort = objSmtpServer.GetServerPort();
						int nConnectionTimeOut = objSmtpServer.GetConnectionTimeOut()*1000; //SmtpClient Timeout unit is millisecond;
						int nMaxFailTime = objSmtpServer.GetMaxFailTimes();
						
						bool blnIsNeedSmtpAuthentication = objSmtpServer.GetIsNeedSmtpAuthentication();

						// Instantiate a new instance of SmtpClient.
						SmtpClient objSmtpClient = new SmtpClient(strSmtpServerName, nPort);
						// A setting of 0 or less leaves SmtpClient's own default timeout in place.
						if (nConnectionTimeOut > 0)
						{
							objSmtpClient.Timeout = nConnectionTimeOut ;
						}
						if (blnIsNeedSmtpAuthentication)
						{
							// Instantiate a new instance of NetworkCredential.
							objSmtpClient.Credentials = new NetworkCredential(objSmtpServer.GetUserName(), objSmtpServer.GetPassword());							
						}
						objSmtpClient.EnableSsl = objSmtpServer.GetUseSSL();

						bool ret = false;
						try				
						{
							ret =  true;
						}
						catch(Exception ex)
						{
							string str = ex.Message;
						}
						
						if (ret)
						{
							// Stays null when the return address is empty; a sender name on its
							// own is then used only as the display name in the fallback below.
							MailAddress addfrom = null;
							// With no return address set, each mail is sent from its recipient's
							// address, as the test mail on the SMTP settings page is.
							if(objSmtpServer.GetSenderName()=="" && objSmtpServer.GetReturnAddress()!=""){
								addfrom = new MailAddress(objSmtpServer.GetReturnAddress());
							}else if(objSmtpServer.GetSenderName()!="" && objSmtpServer.GetReturnAddress()!=""){
								addfrom = new MailAddress(objSmtpServer.GetReturnAddress(),objSmtpServer.GetSenderName());
							}

							Dynamsoft.ITA.Business.IssueNotificationEmails objIssueNotificationEmails = new Dynamsoft.ITA.Business.IssueNotificationEmails(objDbProvider);
							Dynamsoft.ITA.Business.EmailArray objEmailsArr = null;

							try
							{
								objEmailsArr = objIssueNotificationEmails.GetEmails();
							}
							catch (Exception Ex)
							{
								WriteExceptionLog("[NotificationEmail.GetEmails]:" + Ex.Message);
								// Rethrowing hands control to the outer catch, which rolls back
								// this pass and sleeps before trying again.
								throw;
							}

							if (objEmailsArr != null && objEmailsArr.Count > 0)
							{
								for (int i= 0;i< objEmailsArr.Count; i++)
								{
									bool blnNeedDelete = false;
									Email objEmail = (Email)objEmailsArr.Get(i);
									
									// A null or empty recipient list is never sent, and the row is
									// deleted.
									if(objEmail.GetReceiveEmailAddress() != null && objEmail.GetReceiveEmailAddress().Length > 0)
									{
										MailMessage Msg = new MailMessage();
										Msg.From = addfrom;
										string email = "";
										var arry = objEmail.GetReceiveEmailAddress();
										// Blank addresses are skipped. Each remaining address is
										// added on its own: MailAddressCollection.Add refuses a
										// trailing comma.
										foreach(OpenSmtp.Mail.EmailAddress addr in arry){
											if(addr.address.Trim()=="")
												continue;
											email = addr.address;
											Msg.To.Add(email);
										}
										// email holds the last non-blank recipient, so that
										// address becomes From. If every address was blank, To
										// stays empty, the send throws, and the row's fail count
										// is incremented.
										if(addfrom == null && email != "")
											Msg.From = new MailAddress(email, objSmtpServer.GetSenderName()!="" ? objSmtpServer.GetSenderName() : "IssueTrackingAnywhere");
										Msg.Subject = objEmail.GetEmailSubject();
										Msg.IsBodyHtml = objEmail.IsHTML();
										Msg.Body = objEmail.GetEmailBody();

										// Sender and ReplyTo follow whichever From was chosen.
										Msg.Sender = Msg.From;
										if(Msg.From != null)
											Msg.ReplyTo = Msg.From;
										try
										{
											// A failure is only logged: blnNeedDelete stays false,
											// so the row is kept and its fail count incremented.
											objSmtpClient.Send(Msg);
											
											blnNeedDelete = true;
										}
										catch(Exception ex)
										{
											WriteExceptionLog("[SMTP.SendMail]:" + ex.Message);
										}
									}	
									else
									{
										blnNeedDelete = true;	
									}
									
									try
									{
										if (blnNeedDelete)
										{
											IssueNotificationEmail objIssueNotificationEmail = new IssueNotificationEmail(objEmail.GetNotificationEmailId(), objDbProvider);
											objIssueNotificationEmail.Delete();
										}
										else
										{
											IssueNotificationEmail objIssueNotificationEmail = new IssueNotificationEmail(objEmail.GetNotificationEmailId(), objDbProvider);
											objIssueNotificationEmail.IncrementFailTimes();	
										}
									}
									catch (Exception Ex)
									{
										WriteExceptionLog("[NotificationEmail.DeleteIncrement]:" + Ex.Message);
										// Rethrown so the outer catch rolls back every delete and
										// increment of this pass; mails already sent in the pass
										// stay queued and are sent again on a later pass.
										throw;
									}
								}
							}
						}
					}
					#endregion
					
					// Commits the deletes and fail-count increments of the whole pass at once.
					objDbProvider.CommitTransaction();
				}
				catch (Exception Ex)
				{
					// objDbProvider is null here only if the DbProvider constructor itself threw.
					if (objDbProvider != null)
						objDbProvider.RollbackTransaction();
					WriteExceptionLog("[SMTP.Thread]:" + Ex.Message);
				}
				finally
				{
					if (objDbProvider != null)
					{
						objDbProvider.CloseConnection();	
					}
				}
				//Sleep
				System.Threading.Thread.Sleep(sleepTime);
			}
			
		}

		/// <summary>
		/// Write trace log info into txt file
		/// </summary>
		/// <param name="strMessage"></param>
		private static void WriteExceptionLog(string strMessage)
		{
			try 
			{

				// A missing EmailLogPath setting or a failed write throws here and is swallowed
				// below, so logging can never end the sending thread.
				string logLocation = System.Configuration.ConfigurationSettings.AppSettings["EmailLogPath"].ToString();
				FileHelper objTraceLog = new FileHelper(logLocation,true);
				// Each entry is the current local time, three asterisks, the message and a CRLF.
				strMessage = DateTime.Now + "***" + strMessage + "\r\n";
				objTraceLog.Write(strMessage);

			}
			catch(Exception Ex)
			{
				
				//continue
				string str = Ex.Message;
			}
		}
		

		}
	}
