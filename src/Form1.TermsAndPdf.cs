/*
 * Fills the rtbTerms rich-text box with a styled terms-of-service document, and turns a PDF file
 * on disk into plain text by sending it to a generative AI model. PopulateTermsBox clears the box
 * and appends each heading and paragraph as its own run. The font and colour of each run are set
 * just before it goes in, and the style is reset at the end. ParsePdfAsync reads and
 * base64-encodes the whole file, pairs it with an extraction prompt, checks the API key held in
 * _appSettings, and passes the request to CallGeminiApiAsync. Every path returns a string: either
 * the extracted text or a message with a recognisable error prefix. Failure notes are posted to
 * UpdateStatus through BeginInvoke so they run on the form's thread.
 */
using NAudio.CoreAudioApi;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Windows.Forms;
using HorizontalAlignment = System.Windows.Forms.HorizontalAlignment;
using MessageBox = System.Windows.Forms.MessageBox;

namespace WinFormsApp1
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Rebuilds the whole terms text from nothing on every call and touches rtbTerms directly,
        /// so it belongs on the UI thread. The layout is simply the order of the append calls
        /// below: each call adds one styled run at the end of the box, so moving a call moves that
        /// paragraph. Changing a run's style means changing the font and colour arguments of that
        /// one call. The final two lines leave the box in body style whatever the last run was.
        /// </summary>
        private void PopulateTermsBox()
        {
            // Clearing first means a second call replaces the document instead of adding a second
            // copy after the first.
            rtbTerms.Clear();

            // Define styles as local variables for easier use
            Font normalFont = new Font("Segoe UI", 9.5f);
            // The bold font has the same family and size as the body font and changes only the
            // weight. Bold labels therefore sit on the same line as the normal text appended right
            // after them without a jump in height.
            Font boldFont = new Font("Segoe UI", 9.5f, FontStyle.Bold);
            // Used for the single title run only. At 12 pt it is the largest of the four fonts,
            // above the 10.5 pt section headings and the 9.5 pt body.
            Font titleFont = new Font("Segoe UI", 12f, FontStyle.Bold);
            // Used for the sixteen numbered section headings. Its size sits between the body and
            // the title, and it always pairs with AccentColor.
            Font sectionHeaderFont = new Font("Segoe UI", 10.5f, FontStyle.Bold);

            // The helper sets the style and then appends the text, so each run carries only the
            // font and colour passed with it. The bool chooses whether the run closes a paragraph
            // or runs straight into the next append on the same line.
            bool lineOpen = false;
            Action<string, Font, Color, bool> append = (text, font, color, isNewLine) =>
            {
                // A run that follows a false run and does not start with a space is a subsection's
                // body: its bold label is first closed with a single line break.
                if (lineOpen && !text.StartsWith(" ")) rtbTerms.AppendText(Environment.NewLine);
                lineOpen = !isNewLine;
                // Both the font and the colour are set before every append. No run depends on the
                // style the previous run left behind, so runs can be reordered without their look
                // changing.
                rtbTerms.SelectionFont = font;
                // The colour comes from UITheme on every call, so the scheme lives in one place.
                // The title, section headings and the first section sign-off use AccentColor; the
                // intro and date line use MutedTextColor; clauses use TextColor; the notices use
                // WarningColor.
                rtbTerms.SelectionColor = color;
                // When isNewLine is true, two line breaks are added, not one, which leaves a blank
                // line between paragraphs. When it is false nothing is added, so the next append
                // continues on the same line if it starts with a space. For example, a false run
                // "1.1 \"Affiliate\"" followed by a true run " means any entity..." shows as one
                // line, bold term then body, and then a blank line.
                rtbTerms.AppendText(text + (isNewLine ? Environment.NewLine + Environment.NewLine : ""));
            };

            // The title is the only run in titleFont. It ends its own paragraph, so the date line
            // starts after a blank line.
            append("Terms of Service", titleFont, UITheme.AccentColor, true);
            // The date line is muted body text and ends its own paragraph. Changing it only means
            // editing the string; nothing else in the code reads it.
            append("Last Updated: August 29, 2025", normalFont, UITheme.MutedTextColor, true);

            // The intro shares MutedTextColor with the date line. That sets the preamble apart
            // from the TextColor clauses that start at the next append.
            append(
                "Welcome to Norvatra. These Terms of Service represent a comprehensive legal agreement governing your use of our Services. We urge you to read this document carefully and in its entirety.",
                normalFont, UITheme.MutedTextColor, true);

            // The first full clause uses TextColor in the normal font. The escaped \" sequences
            // show as plain double quotes in the box.
            append(
                "Norvatra Inc. (\"Company,\" \"we,\" \"us,\" \"our\"), a Delaware corporation, operates the Norvatra desktop application and provides related products, websites, content, and services (collectively, the \"Services\"). These Terms of Service (\"Terms\") constitute a legally binding agreement between you, the individual or entity accessing or using the Services (\"you,\" \"your,\" or \"User\"), and Norvatra, governing your access to and use of the Services. You agree that by downloading, installing, registering for an account, accessing, or otherwise using the Services, you have read, understood, and irrevocably agreed to be bound by these Terms and our Privacy Policy, which is incorporated herein by reference. If you are using the Services on behalf of an organization or entity, you represent and warrant that you have the authority to bind that entity to these Terms, in which case \"you\" and \"your\" will refer to that entity.",
                normalFont, UITheme.TextColor, true);

            // Bold plus WarningColor marks this all-caps notice. The next append uses the same
            // pairing, and together they are the only bold runs shown in the warning colour.
            append(
                "IF YOU DO NOT AGREE WITH ALL OF THESE TERMS, OR IF YOU LACK THE AUTHORITY TO BIND YOUR ORGANIZATION TO THESE TERMS, THEN YOU ARE EXPRESSLY PROHIBITED FROM USING THE SERVICES AND MUST IMMEDIATELY DISCONTINUE USE AND UNINSTALL ANY RELATED SOFTWARE.",
                boldFont, UITheme.WarningColor, true);

            // The second bold warning run. Like every paragraph run here, it ends with the double
            // line break, so each notice stands as its own block.
            append(
                "ARBITRATION NOTICE AND CLASS ACTION WAIVER: EXCEPT FOR CERTAIN TYPES OF DISPUTES DESCRIBED IN THE ARBITRATION AGREEMENT SECTION BELOW, YOU AGREE THAT DISPUTES BETWEEN YOU AND US WILL BE RESOLVED BY BINDING, INDIVIDUAL ARBITRATION AND YOU WAIVE YOUR RIGHT TO PARTICIPATE IN A CLASS ACTION LAWSUIT OR CLASS-WIDE ARBITRATION. YOU HAVE THE RIGHT TO OPT OUT OF ARBITRATION AS EXPLAINED BELOW.",
                boldFont, UITheme.WarningColor, true);

            // This run is bold but uses TextColor, unlike the two notices before it. It stands out
            // by weight and capitals alone, not by the warning colour.
            append(
               "ELECTRONIC SIGNATURES: BY ACCESSING OR USING THE SERVICES, YOU CONSENT TO THE USE OF ELECTRONIC SIGNATURES, CONTRACTS, ORDERS, AND OTHER RECORDS, AND TO ELECTRONIC DELIVERY OF NOTICES, POLICIES, AND RECORDS OF TRANSACTIONS INITIATED OR COMPLETED THROUGH THE SERVICES. YOU HEREBY WAIVE ANY RIGHTS OR REQUIREMENTS UNDER ANY STATUTES, REGULATIONS, RULES, ORDINANCES, OR OTHER LAWS IN ANY JURISDICTION WHICH REQUIRE AN ORIGINAL SIGNATURE OR DELIVERY OR RETENTION OF NON-ELECTRONIC RECORDS.",
               boldFont, UITheme.TextColor, true);

            // Section 1: Definitions
            append("1. DEFINITIONS", sectionHeaderFont, UITheme.AccentColor, true);
            // The lead-in sentence is a full paragraph. The definitions that follow switch to the
            // two-run pattern of a bold label followed by normal body text.
            append("For the purposes of these Terms, the following capitalized terms shall have the meanings ascribed to them below:", normalFont, UITheme.TextColor, true);
            // Each definition is two appends on one source line: the bold quoted term with false,
            // then the body with true. The body string starts with a space, and that space is the
            // only thing separating the term from "means" in the output.
            append("1.1 \"Affiliate\"", boldFont, UITheme.TextColor, false); append(" means any entity that directly or indirectly controls, is controlled by, or is under common control with Norvatra Inc.", normalFont, UITheme.TextColor, true);
            append("1.2 \"Company Content\"", boldFont, UITheme.TextColor, false); append(" means all content, software, algorithms, designs, text, graphics, images, video, information, logos, button icons, and other materials that are part of the Services, excluding User Content.", normalFont, UITheme.TextColor, true);
            append("1.3 \"Intellectual Property Rights\"", boldFont, UITheme.TextColor, false); append(" means all patent rights, copyright rights, mask work rights, moral rights, rights of publicity, trademark, trade dress and service mark rights, goodwill, trade secret rights, and other intellectual property rights as may now exist or hereafter come into existence, and all applications therefore and registrations, renewals, and extensions thereof, under the laws of any state, country, territory, or other jurisdiction.", normalFont, UITheme.TextColor, true);
            append("1.4 \"Privacy Policy\"", boldFont, UITheme.TextColor, false); append(" means the Norvatra Privacy Policy, available on our website and within the application, which describes how we collect, use, and disclose data.", normalFont, UITheme.TextColor, true);
            append("1.5 \"Services\"", boldFont, UITheme.TextColor, false); append(" refers comprehensively to the Norvatra desktop application, any related mobile applications, websites, APIs, software, processes, and any other services provided by us.", normalFont, UITheme.TextColor, true);
            // This is the last definition. Its true flag ends the definitions block with a blank
            // line before the section 2 heading.
            append("1.6 \"User Content\"", boldFont, UITheme.TextColor, false); append(" means all data, including screen visuals, audio inputs, text, documents, or other materials, that you provide, upload, or that is processed by the Services on your behalf.", normalFont, UITheme.TextColor, true);

            // Section 2: Eligibility and Scope of Agreement
            append("2. ELIGIBILITY AND SCOPE OF AGREEMENT", sectionHeaderFont, UITheme.AccentColor, true);
            // Subsections use the same label-then-body pattern, with the bold heading appended
            // with false and the body on the next source line with true. Here the body strings do
            // not start with a space, so the body starts on the line under its heading, in one
            // paragraph.
            append("2.1 Eligibility", boldFont, UITheme.TextColor, false);
            append("You must be at least 18 years of age and have the legal capacity to enter into a binding contract to use the Services. If you are under the age of 18, you may only use the Services with the consent and supervision of a parent or legal guardian who agrees to be bound by these Terms.", normalFont, UITheme.TextColor, true);
            append("2.2 Scope", boldFont, UITheme.TextColor, false);
            append("These Terms apply to all visitors, users, and others who access the Services. The offering of the Services is void where prohibited by law, and the right to access the Services is revoked in such jurisdictions.", normalFont, UITheme.TextColor, true);

            // Section 3: Service Overview and License Terms
            append("3. SERVICE OVERVIEW AND LICENSE TERMS", sectionHeaderFont, UITheme.AccentColor, true);
            append("3.1 Description of Services", boldFont, UITheme.TextColor, false);
            // This body paragraph is plain text only. Nothing in this method enforces or reads any
            // limit it describes.
            append("Norvatra provides an AI-powered desktop application that processes screen visuals and audio inputs to provide real-time assistance during interviews, meetings, sales calls, questions, and other situations. The Services include both free and premium subscription offerings, with the free version providing limited functionality (e.g., showing only the first 10 words of responses, usage caps, or other restrictions at our discretion). Norvatra observes your screen and listens to audio to generate contextually relevant assistance, but does not control your computer or make decisions on your behalf. The outputs generated by the AI are for informational purposes and should not be considered definitive or a substitute for professional judgment.", normalFont, UITheme.TextColor, true);
            append("3.2 License Grant", boldFont, UITheme.TextColor, false);
            append("Subject to your strict and ongoing compliance with these Terms, Norvatra grants you a limited, non-exclusive, non-transferable, non-sublicensable, revocable license to download, install, and use one copy of the application on a device that you own or control and to access and use the Services solely for your personal or internal business use. No other rights, titles, or interests are granted, and all rights not expressly granted are reserved by Norvatra and its licensors.", normalFont, UITheme.TextColor, true);
            append("3.3 License Restrictions", boldFont, UITheme.TextColor, false);
            // The lettered items (a) to (h) are all inside one string. They render as one
            // paragraph, not as separate lines.
            append("You agree not to, and will not permit others to: (a) copy, modify, adapt, translate, or create derivative works of the Services; (b) reverse engineer, decompile, disassemble, or otherwise attempt to extract the source code or underlying ideas or algorithms of the Services; (c) use the Services for any unlawful, fraudulent, or malicious purposes, or to infringe upon the intellectual property or privacy rights of any third party; (d) use automated systems, such as robots, spiders, or scrapers, to access the Services in a manner that sends more request messages to our servers than a human can reasonably produce in the same period; (e) sublicense, rent, lease, resell, or otherwise commercialize or transfer the rights to the Services without our prior, express written consent; (f) interfere with or disrupt the integrity or performance of the Services or the data contained therein; (g) attempt to gain unauthorized access to the Services or its related systems or networks; (h) remove, alter, or obscure any proprietary notices (including copyright and trademark notices) on any portion of the Services.", normalFont, UITheme.TextColor, true);
            append("3.4 System Requirements and Updates", boldFont, UITheme.TextColor, false);
            append("Use of the Services requires a compatible device, internet access, and certain software; you may be required to obtain updates or upgrades from time to time. You are solely responsible for these requirements. We may, from time to time, develop and provide updates, which may include upgrades, bug fixes, patches, and new features (\"Updates\"). You agree that we have no obligation to provide any Updates or to continue to provide or enable any particular features or functionality of the Services.", normalFont, UITheme.TextColor, true);

            // Section 4: Account Registration and Security
            append("4. ACCOUNT REGISTRATION AND SECURITY", sectionHeaderFont, UITheme.AccentColor, true);
            // Each of the sixteen sections follows the same order: a section header run, then
            // pairs of a bold false-flag label and a normal true-flag body.
            append("4.1 Account Creation", boldFont, UITheme.TextColor, false);
            append("To access certain features, you may be required to create an account. You agree to provide accurate, current, and complete information during the registration process and to keep such information updated. You may not impersonate someone else, create an account for anyone other than yourself, provide an email address other than your own, or create multiple accounts.", normalFont, UITheme.TextColor, true);
            append("4.2 Account Security", boldFont, UITheme.TextColor, false);
            append("You are responsible for maintaining the confidentiality of your account credentials (such as your password) and for all activities that occur under your account. You agree to notify us immediately at security@company.example of any unauthorized use of your account or any other breach of security. Norvatra will not be liable for any loss or damage arising from your failure to comply with this security obligation.", normalFont, UITheme.TextColor, true);

            // Section 5: Subscriptions, Payments, and Renewals
            append("5. SUBSCRIPTIONS, PAYMENTS, AND RENEWALS", sectionHeaderFont, UITheme.AccentColor, true);
            append("5.1 Subscription Plans", boldFont, UITheme.TextColor, false);
            append("Certain features of the Services are only available through paid subscriptions (\"Premium Services\"). We offer various subscription plans with different features and pricing. The specifics of your chosen plan will be disclosed to you at the time of purchase.", normalFont, UITheme.TextColor, true);
            append("5.2 Billing and Payment", boldFont, UITheme.TextColor, false);
            append("You authorize us (or our third-party payment processors, such as Stripe or PayPal) to charge your designated payment method for all applicable subscription fees, including any applicable taxes. You are responsible for providing complete and accurate billing and contact information and for notifying us of any changes to such information.", normalFont, UITheme.TextColor, true);
            append("5.3 Automatic Renewal", boldFont, UITheme.TextColor, false);
            // The capitals are part of the string itself. The run uses the normal font, so its
            // emphasis comes only from letter case, not from weight or colour.
            append("YOUR SUBSCRIPTION WILL AUTOMATICALLY RENEW AT THE END OF EACH BILLING CYCLE (E.G., MONTHLY OR ANNUALLY) UNLESS YOU CANCEL IT. YOU AUTHORIZE US TO CHARGE YOUR PAYMENT METHOD FOR THE RENEWAL TERM. You can cancel your subscription at any time through your account settings. The cancellation will take effect at the end of the current billing period, and you will retain access to the Premium Services until that date.", normalFont, UITheme.TextColor, true);
            append("5.4 Price Changes", boldFont, UITheme.TextColor, false);
            append("We reserve the right to change our subscription fees at any time. We will provide you with reasonable prior notice of any price changes. If you do not agree to the price change, your sole remedy is to cancel your subscription before the change takes effect.", normalFont, UITheme.TextColor, true);
            append("5.5 No Refunds", boldFont, UITheme.TextColor, false);
            append("All fees are non-refundable except as expressly required by applicable law. We do not provide refunds or credits for any partial subscription periods or unused Services. This policy is subject to any mandatory statutory rights you may have.", normalFont, UITheme.TextColor, true);
            append("5.6 Free Trials", boldFont, UITheme.TextColor, false);
            append("We may offer a free trial for our Premium Services. If you do not cancel before the end of the trial period, you will be automatically charged the subscription fee for the plan you selected. We reserve the right to modify or terminate free trial offers at any time.", normalFont, UITheme.TextColor, true);

            // Section 6: User Responsibilities and Prohibited Conduct
            append("6. USER RESPONSIBILITIES AND PROHIBITED CONDUCT", sectionHeaderFont, UITheme.AccentColor, true);
            append("6.1 General Responsibilities", boldFont, UITheme.TextColor, false);
            append("You are solely responsible for: (a) ensuring your use of the Services complies with all applicable international, federal, state, and local laws, regulations, and ordinances; (b) maintaining appropriate technical and organizational safeguards for any sensitive or confidential information you process using the Services; (c) understanding that the Services are for informational and assistance purposes only and not relying solely on Norvatra for any critical decision-making; (d) complying with any third-party terms of service or rules of conduct applicable to your activities, including those of employers, educational institutions, or online platforms.", normalFont, UITheme.TextColor, true);
            append("6.2 Prohibited Uses", boldFont, UITheme.TextColor, false);
            append("You agree not to misuse the Services in any way. Specifically, you must not use Norvatra for any form of academic or professional dishonesty. This includes, but is not limited to: (a) cheating on exams, tests, quizzes, certifications, or other academic evaluations; (b) misrepresenting your own skills, knowledge, or identity during job interviews, hiring processes, professional assessments, or any other formal or informal evaluation; (c) violating any academic integrity policy, honor code, or workplace conduct policy; (d) generating content that is illegal, defamatory, harassing, or hateful; (e) using the Services in a manner that could violate the privacy or data protection rights of others, such as recording conversations without required consent. Norvatra is intended solely as a productivity and assistance tool to augment your own abilities, not as a substitute for your own skills, knowledge, or judgment.", normalFont, UITheme.TextColor, true);
            append("6.3 Disclaimer of Responsibility for Misuse", boldFont, UITheme.TextColor, false);
            append("Norvatra Inc. does not condone or support cheating, fraud, academic dishonesty, or other illicit practices. You acknowledge and agree that you are solely and exclusively responsible for how you use the Services and for any and all consequences of such use. The Company shall have no liability, direct or indirect, for any consequences, penalties, losses, or damages arising from your misuse of the Services, including but not limited to disciplinary actions, academic penalties, suspension or expulsion from an institution, employment termination, or civil or criminal legal actions. You agree to indemnify and hold Norvatra harmless from any claims arising out of your violation of these terms or any applicable laws or policies.", normalFont, UITheme.TextColor, true);
            append("6.4 Consent for Recording", boldFont, UITheme.TextColor, false);
            append("The Services may process audio from your computer's microphone. You are solely responsible for complying with all applicable laws regarding the recording of communications, which may require you to obtain consent from all parties to a conversation before using the Services. Norvatra disclaims all liability for your failure to obtain such consent.", normalFont, UITheme.TextColor, true);

            // Section 7: Privacy and Data Usage
            append("7. PRIVACY AND DATA USAGE", sectionHeaderFont, UITheme.AccentColor, true);
            append("7.1 Privacy Policy", boldFont, UITheme.TextColor, false);
            append("Our collection and use of personal information in connection with the Services is described in our Privacy Policy. By using the Services, you consent to our data practices as described therein. You acknowledge that you have read the Privacy Policy and understand that it governs how we handle your data.", normalFont, UITheme.TextColor, true);
            append("7.2 Data Processing", boldFont, UITheme.TextColor, false);
            append("Norvatra processes screen visuals and audio inputs (User Content) to generate AI responses in real time. We do not permanently store raw screen or audio data unless explicitly disclosed in our Privacy Policy for purposes such as product improvement, for which we would obtain your consent where required by law. All User Content is treated as confidential.", normalFont, UITheme.TextColor, true);
            append("7.3 Anonymized and Aggregated Data", boldFont, UITheme.TextColor, false);
            append("Notwithstanding anything to the contrary, you agree that Norvatra may collect, use, and disclose anonymized and aggregated data derived from your use of the Services for statistical analysis, product development, and other business purposes, provided that such data does not identify you or any other individual.", normalFont, UITheme.TextColor, true);

            // Section 8: Intellectual Property
            append("8. INTELLECTUAL PROPERTY", sectionHeaderFont, UITheme.AccentColor, true);
            append("8.1 Norvatra's Intellectual Property", boldFont, UITheme.TextColor, false);
            append("All rights, titles, and interests in and to the Services, including all Company Content and associated Intellectual Property Rights, are and will remain the exclusive property of Norvatra and its licensors. The Services are protected by copyright, trademark, and other laws of the United States and foreign countries. Nothing in these Terms gives you a right to use the Norvatra name or any of the Norvatra trademarks, logos, domain names, and other distinctive brand features.", normalFont, UITheme.TextColor, true);
            append("8.2 User Content Ownership and License", boldFont, UITheme.TextColor, false);
            append("You retain ownership of any Intellectual Property Rights that you hold in your User Content. However, by using the Services, you grant Norvatra a worldwide, non-exclusive, royalty-free, revocable, sublicensable license to use, host, store, reproduce, modify, and create derivative works (such as translations or adaptations) of your User Content solely for the purpose of operating, providing, improving, and developing the Services.", normalFont, UITheme.TextColor, true);
            append("8.3 Feedback", boldFont, UITheme.TextColor, false);
            append("If you provide us with any feedback, comments, or suggestions regarding the Services (\"Feedback\"), you hereby assign to Norvatra all right, title, and interest in and to such Feedback, and agree that we will be free to use, implement, and exploit the Feedback in any manner without any restriction or compensation to you.", normalFont, UITheme.TextColor, true);
            append("8.4 DMCA / Copyright Policy", boldFont, UITheme.TextColor, false);
            append("Norvatra respects the intellectual property rights of others. We will respond to notices of alleged copyright infringement that comply with the Digital Millennium Copyright Act (\"DMCA\"). If you believe your copyrighted work has been infringed, please contact our designated Copyright Agent at copyright@company.example with the required information.", normalFont, UITheme.TextColor, true);

            // Section 9: Disclaimers of Warranties
            append("9. DISCLAIMERS OF WARRANTIES", sectionHeaderFont, UITheme.AccentColor, true);
            // The warranty paragraphs have no bold label runs; each paragraph is a single
            // true-flag run in the normal font.
            append("THE SERVICES ARE PROVIDED \"AS IS\" AND \"AS AVAILABLE\" WITHOUT WARRANTIES OF ANY KIND, WHETHER EXPRESS, IMPLIED, STATUTORY, OR OTHERWISE. TO THE FULLEST EXTENT PERMITTED BY LAW, NORVATRA, ITS AFFILIATES, AND ITS LICENSORS DISCLAIM ALL WARRANTIES, INCLUDING, BUT NOT LIMITED TO, THE IMPLIED WARRANTIES OF MERCHANTABILITY, FITNESS FOR A PARTICULAR PURPOSE, TITLE, AND NON-INFRINGEMENT.", normalFont, UITheme.TextColor, true);
            append("WE DO NOT GUARANTEE THAT THE SERVICES WILL BE ERROR-FREE, UNINTERRUPTED, SECURE, OR FREE OF VIRUSES OR OTHER HARMFUL COMPONENTS. WE MAKE NO WARRANTY THAT THE RESULTS OBTAINED FROM THE USE OF THE SERVICES WILL BE ACCURATE, RELIABLE, OR COMPLETE. YOU ACKNOWLEDGE THAT THE OUTPUTS GENERATED BY OUR AI SYSTEMS MAY CONTAIN INACCURACIES, HALLUCINATIONS, OR BIASED INFORMATION, AND YOU AGREE TO USE THE SERVICES AT YOUR SOLE RISK.", normalFont, UITheme.TextColor, true);
            append("NO ADVICE OR INFORMATION, WHETHER ORAL OR WRITTEN, OBTAINED BY YOU FROM NORVATRA OR THROUGH THE SERVICES WILL CREATE ANY WARRANTY NOT EXPRESSLY STATED HEREIN.", normalFont, UITheme.TextColor, true);

            // Section 10: Limitation of Liability
            append("10. LIMITATION OF LIABILITY", sectionHeaderFont, UITheme.AccentColor, true);
            // A single all-caps paragraph in normal weight and TextColor. Like other long clauses,
            // it goes in as one AppendText call.
            append("TO THE MAXIMUM EXTENT PERMITTED BY APPLICABLE LAW, IN NO EVENT SHALL NORVATRA, ITS AFFILIATES, DIRECTORS, EMPLOYEES, AGENTS, OR LICENSORS BE LIABLE FOR ANY INDIRECT, INCIDENTAL, SPECIAL, CONSEQUENTIAL, OR PUNITIVE DAMAGES, OR FOR ANY LOSS OF PROFITS, REVENUE, DATA, USE, GOODWILL, OR OTHER INTANGIBLE LOSSES, ARISING FROM OR RELATING TO: (A) YOUR ACCESS TO OR USE OF, OR INABILITY TO ACCESS OR USE, THE SERVICES; (B) ANY CONDUCT OR CONTENT OF ANY THIRD PARTY ON THE SERVICES; (C) ANY CONTENT OBTAINED FROM THE SERVICES; OR (D) UNAUTHORIZED ACCESS, USE, OR ALTERATION OF YOUR TRANSMISSIONS OR CONTENT, WHETHER BASED ON WARRANTY, CONTRACT, TORT (INCLUDING NEGLIGENCE), OR ANY OTHER LEGAL THEORY, WHETHER OR NOT WE HAVE BEEN INFORMED OF THE POSSIBILITY OF SUCH DAMAGE.", normalFont, UITheme.TextColor, true);
            append("IN NO EVENT SHALL NORVATRA'S AGGREGATE LIABILITY FOR ALL CLAIMS RELATING TO THE SERVICES EXCEED THE GREATER OF ONE HUNDRED U.S. DOLLARS ($100.00) OR THE AMOUNT YOU PAID NORVATRA, IF ANY, IN THE SIX (6) MONTHS PRECEDING THE EVENT GIVING RISE TO THE LIABILITY. THE LIMITATIONS IN THIS SECTION SHALL APPLY EVEN IF ANY REMEDY FAILS OF ITS ESSENTIAL PURPOSE.", normalFont, UITheme.TextColor, true);

            // Section 11: Indemnification
            append("11. INDEMNIFICATION", sectionHeaderFont, UITheme.AccentColor, true);
            // Section 11 has no numbered subsections, so its body is one true-flag run straight
            // after the header.
            append("You agree to defend, indemnify, and hold harmless Norvatra Inc., its Affiliates, and their respective officers, directors, employees, and agents, from and against any and all claims, damages, obligations, losses, liabilities, costs, or debt, and expenses (including but not limited to attorney's fees) arising from: (a) your use of and access to the Services; (b) your violation of any term of these Terms; (c) your violation of any third-party right, including without limitation any copyright, property, or privacy right; or (d) any claim that your User Content caused damage to a third party. This defense and indemnification obligation will survive the termination of these Terms and your use of the Services.", normalFont, UITheme.TextColor, true);

            // Section 12: Term and Termination
            append("12. TERM AND TERMINATION", sectionHeaderFont, UITheme.AccentColor, true);
            append("12.1 Term", boldFont, UITheme.TextColor, false);
            append("These Terms will remain in full force and effect while you use the Services.", normalFont, UITheme.TextColor, true);
            append("12.2 Termination by You", boldFont, UITheme.TextColor, false);
            append("You may terminate your account at any time by following the instructions in your account settings or by contacting us. Termination will be effective upon our processing of your request.", normalFont, UITheme.TextColor, true);
            append("12.3 Termination by Norvatra", boldFont, UITheme.TextColor, false);
            append("We may suspend or terminate your access to the Services at any time, without prior notice or liability, for any reason or no reason, including without limitation if you breach these Terms. We reserve the right to discontinue the Services or any feature at any time in our sole discretion.", normalFont, UITheme.TextColor, true);
            append("12.4 Effect of Termination", boldFont, UITheme.TextColor, false);
            append("Upon termination, your license to use the Services will automatically and immediately end. All provisions of these Terms which by their nature should survive termination shall survive, including, without limitation, ownership provisions, warranty disclaimers, indemnity, and limitations of liability.", normalFont, UITheme.TextColor, true);

            // Section 13: Arbitration Agreement and Governing Law
            append("13. ARBITRATION AGREEMENT AND GOVERNING LAW", sectionHeaderFont, UITheme.AccentColor, true);
            // This is the only WarningColor run in the normal font. Colour alone sets it apart
            // from the bold warnings near the top.
            append("PLEASE READ THIS SECTION CAREFULLY AS IT AFFECTS YOUR RIGHTS.", normalFont, UITheme.WarningColor, true);
            append("13.1 Governing Law", boldFont, UITheme.TextColor, false);
            append("These Terms are governed by and construed in accordance with the laws of the State of Delaware, without regard to its conflict-of-law principles. The United Nations Convention on Contracts for the International Sale of Goods does not apply to these Terms.", normalFont, UITheme.TextColor, true);
            append("13.2 Informal Dispute Resolution", boldFont, UITheme.TextColor, false);
            append("Before filing a formal claim, you agree to try to resolve the dispute informally by contacting legal@company.example. We'll try to resolve the dispute informally by contacting you via email. If a dispute is not resolved within thirty (30) days of submission, you or Norvatra may bring a formal proceeding.", normalFont, UITheme.TextColor, true);
            append("13.3 Binding Arbitration", boldFont, UITheme.TextColor, false);
            append("All disputes arising out of or in connection with these Terms, or your use of the Services, will be resolved through final and binding arbitration in Wilmington, Delaware, under the rules of the American Arbitration Association (AAA). The arbitration will be conducted by a single arbitrator and will be held in the English language. The arbitrator's decision will be final and binding on both parties.", normalFont, UITheme.TextColor, true);
            append("13.4 Class Action and Jury Trial Waiver", boldFont, UITheme.TextColor, false);
            append("YOU AND NORVATRA AGREE THAT EACH MAY BRING CLAIMS AGAINST THE OTHER ONLY IN YOUR OR ITS INDIVIDUAL CAPACITY, AND NOT AS A PLAINTIFF OR CLASS MEMBER IN ANY PURPORTED CLASS OR REPRESENTATIVE PROCEEDING. FURTHER, UNLESS BOTH YOU AND NORVATRA AGREE OTHERWISE, THE ARBITRATOR MAY NOT CONSOLIDATE MORE THAN ONE PERSON'S CLAIMS. YOU AND NORVATRA ALSO WAIVE ANY RIGHT TO A JURY TRIAL.", normalFont, UITheme.TextColor, true);
            append("13.5 30-Day Right to Opt-Out", boldFont, UITheme.TextColor, false);
            // This is the last subsection of section 13. Its true flag leaves the blank line
            // before the section 14 header.
            append("You have the right to opt-out of this arbitration provision by sending written notice of your decision to opt-out to legal@company.example within 30 days of first accepting these Terms. If you opt-out, we will also not be bound by it. All other parts of these Terms will continue to apply.", normalFont, UITheme.TextColor, true);

            // Section 14: General Provisions
            append("14. GENERAL PROVISIONS", sectionHeaderFont, UITheme.AccentColor, true);
            append("14.1 Entire Agreement", boldFont, UITheme.TextColor, false);
            append("These Terms, together with the Privacy Policy, constitute the entire and exclusive agreement between you and Norvatra regarding the Services, and supersede and replace any prior agreements.", normalFont, UITheme.TextColor, true);
            append("14.2 Severability", boldFont, UITheme.TextColor, false);
            append("If any provision of these Terms is held to be invalid or unenforceable, that provision will be limited or eliminated to the minimum extent necessary, and the remaining provisions will remain in full force and effect.", normalFont, UITheme.TextColor, true);
            append("14.3 No Waiver", boldFont, UITheme.TextColor, false);
            append("Our failure to enforce any right or provision of these Terms will not be considered a waiver of those rights.", normalFont, UITheme.TextColor, true);
            append("14.4 Assignment", boldFont, UITheme.TextColor, false);
            append("You may not assign or transfer these Terms, by operation of law or otherwise, without our prior written consent. Any attempt to do so will be null. We may freely assign or transfer these Terms without restriction.", normalFont, UITheme.TextColor, true);
            append("14.5 Force Majeure", boldFont, UITheme.TextColor, false);
            append("Norvatra shall not be liable for any failure to perform its obligations hereunder where such failure results from any cause beyond our reasonable control, including, without limitation, mechanical, electronic, or communications failure or degradation.", normalFont, UITheme.TextColor, true);
            append("14.6 U.S. Government Users", boldFont, UITheme.TextColor, false);
            // The regulation numbers are literal text in the string; nothing in this method
            // formats them.
            append("The Services are commercial computer software. If you are a U.S. Government entity, our Services are provided with the same rights as all other end users, according to DFARS 252.227-7013, 252.227-7014, and FAR 52.227-19.", normalFont, UITheme.TextColor, true);

            // Section 15: Modifications to Terms
            append("15. MODIFICATIONS TO TERMS", sectionHeaderFont, UITheme.AccentColor, true);
            // Section 15 is another single-paragraph section with no label run.
            append("We reserve the right, at our sole discretion, to modify or replace these Terms at any time. If a revision is material, we will make reasonable efforts to provide at least 30 days' notice prior to any new terms taking effect, such as by posting a notice within the application or sending an email to the address associated with your account. What constitutes a material change will be determined at our sole discretion. Your continued access to or use of the Services after those changes become effective constitutes your binding acceptance of the revised Terms.", normalFont, UITheme.TextColor, true);

            // Section 16: Contact Information
            append("16. CONTACT INFORMATION", sectionHeaderFont, UITheme.AccentColor, true);
            append("For any questions, comments, or concerns about these Terms of Service, please contact us at:", normalFont, UITheme.TextColor, true);
            // A bold line in TextColor. Like the two lines after it, it ends with the double
            // break, so the contact lines are separated by blank lines rather than stacked
            // tightly.
            append("company.example.", boldFont, UITheme.TextColor, true);
            append("Attn: Legal Department", normalFont, UITheme.TextColor, true);
            // This is the last content run, so the double line break after it ends the document
            // with trailing empty lines.
            append("Email: legal@company.example", normalFont, UITheme.TextColor, true);

            // Reset formatting
            rtbTerms.SelectionFont = normalFont;
            // Together with the font line above, this resets the selection style to body font and
            // TextColor. Text added to the box later then starts in body style even if the last
            // run is changed to a bold or coloured one.
            rtbTerms.SelectionColor = UITheme.TextColor;
        }

        /// <summary>
        /// Returns extracted text on success. Otherwise it returns a message that starts with "API
        /// Error:", "PDF Parsing Failed" or "Local Error:", and callers can check those prefixes to
        /// tell the cases apart. Although the type allows null, every path shown returns a non-null
        /// string, and exceptions are caught rather than thrown. The file read and the API call are
        /// awaited, and status updates are marshalled to the UI thread with BeginInvoke.
        /// </summary>
        private async Task<string?> ParsePdfAsync(string filePath)
        {
            // The try covers everything from the disk read through the API call, so an exception
            // at any of those steps ends in the catch below.
            try
            {
                // Loads the whole file into memory at once; no size check happens here. A missing
                // path or denied access throws, and the catch turns that into a "Local Error"
                // message.
                byte[] pdfBytes = await Task.Run(() => File.ReadAllBytes(filePath));
                // Base64 grows the payload by about a third: n bytes become 4 × ceil(n / 3)
                // characters. A 3,000,000-byte PDF becomes a 4,000,000-character string, held
                // alongside the byte array until both go out of scope.
                string base64Pdf = Convert.ToBase64String(pdfBytes);
                // The prompt asks for verbatim text with no summary. It is placed as the first
                // part, ahead of the PDF data.
                string prompt =
                    "Extract all text content from the provided PDF document. Present the extracted text exactly as it appears, without any summarization, analysis, or added formatting.";

                // Create request content with both text and PDF
                List<RequestPart> parts = new List<RequestPart>
                {
                    new RequestPart { Text = prompt },
                    new RequestPart
                    {
                        InlineData = new InlineData { MimeType = "application/pdf", Data = base64Pdf }
                    }
                };

                // The request holds one content with role "user" and two parts in order: the
                // prompt text, then the PDF as inline data with MIME type application/pdf and the
                // base64 string as its data.
                List<RequestContent> pdfRequestContent = new List<RequestContent>
                {
                    new RequestContent { Role = "user", Parts = parts }
                };

                // The model name is fixed here for PDF extraction and passed as the third argument
                // of the API call, so changing the model for this feature means editing only this
                // line.
                string pdfParseModel = "gemini-2.0-flash";
                // The key is read from _appSettings on every call, so a key changed in settings
                // applies to the next parse. By this point the file has already been read and
                // encoded, so a missing key is reported only after the disk read.
                string apiKey = _appSettings.ApiKey;

                // Basic API Key validation
                if (string.IsNullOrWhiteSpace(apiKey) ||
                    apiKey == ApiKeyPlaceholder)
                {
                    // This early return has no UpdateStatus call, unlike the other failure paths.
                    // Its message starts with "API Error", the same prefix the check after the API
                    // call treats as a failure.
                    return "API Error: Gemini API Key is not configured.";
                }

                // CallGeminiApiAsync gets the key, the one-content request and the model name. Its
                // result is treated as text or as an error purely by checking the string prefixes
                // below.
                string extractedText = await CallGeminiApiAsync(apiKey, pdfRequestContent, pdfParseModel);

                // Check for common error patterns from the API call
                if (string.IsNullOrEmpty(extractedText) || extractedText.StartsWith("Error:") ||
                    extractedText.StartsWith("API Error") || extractedText.StartsWith("Network Error") ||
                    extractedText.StartsWith("API call timed out"))
                {
                    // Reached when the result is null or empty, or starts with "Error:", "API
                    // Error", "Network Error" or "API call timed out". The StartsWith match is
                    // case-sensitive, so a result starting with "api error" would pass as text.
                    // BeginInvoke queues the status update on the form's thread without waiting,
                    // so this method returns before UpdateStatus runs.
                    BeginInvoke(new Action(() => { UpdateStatus("Failed to parse PDF via API.", true); }));
                    // The raw API response is kept after a fixed prefix and a line break, so the
                    // caller can both detect the failure and show its details. A null result adds
                    // nothing after the prefix.
                    return "PDF Parsing Failed. API Response:\n" + extractedText;
                }


                // Reached only when the result is non-empty and starts with none of the error
                // prefixes.
                return extractedText;
            }
            catch (Exception ex)
            {
                // Any exception thrown inside the try lands here, from the disk read, the base64
                // conversion or the API call. The lambda captures ex, so the queued status update
                // can show its message after this method has returned.
                BeginInvoke(new Action(() => { UpdateStatus("Failed to read PDF file: " + ex.Message, true); }));
                // Nothing is rethrown: the task completes normally with a message starting "Local
                // Error:", which keeps this case apart from the API failures above.
                return
                    $"Local Error: Failed to read the PDF file from disk. Details: {ex.Message}";
            }
        }
    }
}
