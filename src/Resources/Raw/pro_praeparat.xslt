<?xml version="1.0" encoding="UTF-8"?>
<!-- A stored drug description to HTML: the XHTML in each text field's Text, in order; the EntityId field is not shown. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="UTF-8" />

  <xsl:template match="/">
    <div class="praeparat">
      <xsl:for-each select="DrugDescriptionStructure/FormattedTextFieldStructures/ArrayOfFormattedTextFieldStructure/FormattedTextFieldStructure">
        <section>
          <xsl:copy-of select="Text/node()" />
        </section>
      </xsl:for-each>
    </div>
  </xsl:template>
</xsl:stylesheet>
