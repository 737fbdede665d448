/*
 * Sends one email over SMTP per call to sendMail, reusing a single MailMessage held by the
 * instance. Each call builds a new SmtpClient from the given server, port and credentials. It then
 * empties the previous message's attachments and recipients, fills in the new content and sends
 * it. Dispose releases the message and the last attachment.
 */
using System;
using System.Net.Mail;
using System.Collections;
using System.Net;
using System.Threading;

namespace EVTAVAN.ARC.Engine
{
    public class Mailer : IDisposable
    {
        #region Variables privées
        private MailAddress adrMail;
        private MailMessage mail;
        private SmtpClient smtp;
        private Attachment att;
        #endregion

        #region Constructeurs
        public Mailer()
        {
            mail = new MailMessage();
            smtp = new SmtpClient();
        }
        #endregion

        #region Méthodes
        public void sendMail(string SenderMail, string SenderMailDisplay, string SMTPServeur, string SMTPUser, string SMTPPassword, string SMTPDomain, short SMTPPort,
             string Destinataires, string CC, string CCC, string Subject, ArrayList joints, string Body)
        {
            adrMail = new MailAddress(SenderMail, SenderMailDisplay);
            smtp = new SmtpClient(SMTPServeur);
            ICredentialsByHost Login = new NetworkCredential(SMTPUser, SMTPPassword, SMTPDomain);
            smtp.Port = (int)SMTPPort;
            smtp.Credentials = Login;
            // Attachments left from the previous call are disposed before the collection is
            // emptied, so the message carries only this call's files.
            foreach (Attachment ancienne in mail.Attachments)
                ancienne.Dispose();
            mail.Attachments.Clear();
            mail.To.Clear();
            mail.CC.Clear();
            mail.Bcc.Clear();
            int i = 0;

			// Each entry of joints is cast to a string file path, so a non-string entry throws;
			// att keeps only the last attachment.
			for (i = 0; i <= joints.Count - 1; i++)
			{
				att = new Attachment((string)(joints[i]));
				mail.Attachments.Add(att);
			}

			// This check runs after the attachments are added, so they stay on the message until
			// the next call or Dispose.
			if (string.IsNullOrEmpty(Destinataires))
                throw new Exception("La liste des destinataires ne peut pas être vide !");

            mail.To.Add(Destinataires);
            mail.Subject = Subject;

            if (!string.IsNullOrEmpty(CC))
                mail.CC.Add(CC);

            if (!string.IsNullOrEmpty(CCC))
                mail.Bcc.Add(CCC);

            mail.Body = Body;
            mail.From = adrMail;
            // Timeout is in milliseconds, so 60000 allows one minute.
            smtp.Timeout = 60000;
            smtp.Send(mail);
            smtp = null;
            // After a successful send, each call blocks its thread for ten more seconds.
            Thread.Sleep(10000);
        }
        #endregion

        #region Gestion de GC
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (att != null) att.Dispose();
                if (mail != null) mail.Dispose();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
